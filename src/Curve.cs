using UnityEngine;

/// <summary>
/// The ship's planned path to its moving point: a curve that leaves the ship along its heading and
/// bends to the point. The bigger turnMultyplier, the sharper the ship may turn. On a child of the
/// ship; draws the path in its LineRenderer unless hidden.
/// </summary>
public class Curve : MonoBehaviour
{
    public float turnMultyplier = 1f;
    public bool hide;
    public LineRenderer Line;
    public int Segments = 20;

    Transform ship;
    Transform movingPoint;
    Vector3 startPoint;
    Vector3 controlPoint;
    Vector3 endPoint;

    void Awake()
    {
        Init();
    }

    void Init()
    {
        if (ship != null)
        {
            return;
        }
        ship = transform.root;
        movingPoint = ship.Find("MovingArea/End_C");
        if (Line == null)
        {
            Line = GetComponent<LineRenderer>();
        }
    }

    /// <summary>
    /// Fixes the path of the move that starts now, from the ship to end_point.
    /// </summary>
    public void BeginMove(Vector3 end_point)
    {
        Init();
        startPoint = ship.position;
        endPoint = end_point;
        endPoint.z = startPoint.z;
        controlPoint = GetControlPoint(startPoint, ship.up, endPoint);
    }

    Vector3 GetControlPoint(Vector3 start, Vector3 heading, Vector3 end)
    {
        float distance = (end - start).magnitude;
        // Halving turnMultyplier moves the bend point twice as far ahead, so the turn is wider.
        return start + heading.normalized * (distance * 0.5f / Mathf.Max(turnMultyplier, 0.1f));
    }

    static Vector3 Bezier(Vector3 start, Vector3 control, Vector3 end, float t)
    {
        float u = 1f - t;
        return u * u * start + 2f * u * t * control + t * t * end;
    }

    /// <summary>
    /// The point of the move's path at t, 0 (the ship) to 1 (the moving point).
    /// </summary>
    public Vector3 GetPoint(float t)
    {
        return Bezier(startPoint, controlPoint, endPoint, t);
    }

    /// <summary>
    /// The heading of the move's path at t.
    /// </summary>
    public Vector3 GetDirection(float t)
    {
        Vector3 dir = 2f * (1f - t) * (controlPoint - startPoint) + 2f * t * (endPoint - controlPoint);
        if (dir.magnitude < 0.0001f)
        {
            dir = endPoint - startPoint;
        }
        return dir;
    }

    void Update()
    {
        if (Line == null)
        {
            return;
        }

        Line.enabled = !hide;
        if (hide || movingPoint == null)
        {
            return;
        }

        // The line shows the path the next move would take from where the ship is now.
        Vector3 start = ship.position;
        Vector3 end = movingPoint.position;
        end.z = start.z;
        Vector3 control = GetControlPoint(start, ship.up, end);
        Vector3[] points = new Vector3[Segments + 1];
        for (int i = 0; i <= Segments; i++)
        {
            points[i] = Bezier(start, control, end, (float)i / Segments);
        }
        Line.positionCount = points.Length;
        Line.SetPositions(points);
    }
}
