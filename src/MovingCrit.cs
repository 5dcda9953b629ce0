/*
 * Crit that cuts forward reach for one move. It halves the y of movement-area vertices 2 to 4 and
 * moves the end point to vertex 3's new y; Disabled divides them back. It is mostly drawn from
 * rear hits (4), sometimes from side hits (1), never from front hits.
 */
using UnityEngine;

class MovingCrit : ICritical {
    PolygonCollider2D movingArea;
    Transform movingPoint;

    void InitVars()
    {
        movingArea = transform.Find("MovingArea").GetComponent<PolygonCollider2D>();
        movingPoint = transform.Find("MovingArea/End_C");
    }

    const float SpeedPenalty = 0.5f;

    public override string GetDescription()
    {
        return LocalizationManager.GetInstance().GetText("MOVE_CRIT_HINT");
    }

    protected override void Do() {}

    public override Weight GetWeight()
    {
        return new Weight
        {
            Front = 0f,
            Side = 1.0f,
            Rear = 4.0f
        };
    }

    protected override void Enabled()
    {
        if (movingArea == null || movingPoint == null)
        {
            InitVars();
        }

        movesLeft = 1;

        Vector2[] movingArea_points = movingArea.GetPath(0);

		// Example: a y of 6 becomes 3 here and 6 again in Disabled.
		movingArea_points[2].y *= SpeedPenalty;
		movingArea_points[3].y *= SpeedPenalty;
		movingArea_points[4].y *= SpeedPenalty;

		movingPoint.localPosition = new Vector3(0.0f, movingArea_points[3].y);

        movingArea.SetPath(0, movingArea_points);
    }

    protected override void Disabled()
    {
        Vector2[] movingArea_points = movingArea.GetPath(0);

		movingArea_points[2].y /= SpeedPenalty;
        movingArea_points[3].y /= SpeedPenalty;
        movingArea_points[4].y /= SpeedPenalty;

        movingPoint.localPosition = new Vector3(0.0f, movingArea_points[3].y);

        movingArea.SetPath(0, movingArea_points);
	}
}
