/*
 * Crit that limits turning for one move. It scales the x of movement-area vertices 1 and 2 by 0.75
 * and vertices 4 and 5 by 1/0.75, resets the end point to vertex 3's y, and halves the curve's
 * turnMultyplier. It can be drawn from side (2) or rear (1) hits, never front.
 */
using UnityEngine;

class MobilityCrit : ICritical
{
    private PolygonCollider2D movingArea;
    private Transform movingPoint;
    private Curve curveController;
    private float turnPenalty = 0.75f;
    private float turnMultiplierPenalty = 0.5f;

    /// <summary>
    /// Looks up the children on the same object that holds CritController, since that is where the
    /// effect component is added.
    /// </summary>
    private void InitVars()
    {
        movingArea = transform.Find("MovingArea").GetComponent<PolygonCollider2D>();
        movingPoint = transform.Find("MovingArea/End_C");
        curveController = transform.GetComponentInChildren<Curve>();
    }
    
    public override string GetDescription()
    {
        return LocalizationManager.GetInstance().GetText("MOBILITY_CRIT_HINT");
    }

    public override Weight GetWeight()
    {
        return new Weight
        {
            Front = 0.0f,
            Side = 2.0f,
            Rear = 1.0f
        };
    }

    protected override void Disabled() 
    {
        // Exactly undoes Enabled: each division reverses the matching multiplication. Example: x 2
        // becomes 1.5 when enabled and 2 again here.
        Vector2[] points = movingArea.GetPath(0);

        points[1].x /= turnPenalty;
        points[2].x /= turnPenalty;
        points[4].x *= turnPenalty;
        points[5].x *= turnPenalty;

        movingArea.SetPath(0, points);
        movingPoint.localPosition = new Vector3(0.0f, points[3].y);
        curveController.turnMultyplier /= turnMultiplierPenalty;
    }

    protected override void Enabled() 
    {
        if (movingArea == null || movingPoint ==null || curveController == null)
        {
            InitVars();
        }

        // Lasts a single move.
        movesLeft = 1;

        Vector2[] points = movingArea.GetPath(0);

        points[1].x *= turnPenalty;
        points[2].x *= turnPenalty;
        points[4].x /= turnPenalty;
        points[5].x /= turnPenalty;

        movingArea.SetPath(0, points);
        movingPoint.localPosition = new Vector3(0.0f, points[3].y);
        curveController.turnMultyplier *= turnMultiplierPenalty;
    }

    protected override void Do()
    {
    }
}
