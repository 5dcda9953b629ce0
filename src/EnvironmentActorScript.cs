/*
 * Meteor that moves around an ellipse by angle, but only while a move is running. Each move
 * advances it by exactly two seconds of motion. Hits do nothing to it, and when it touches a ship
 * it spawns a visual at the contact point.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EnvironmentActorScript : BaseActor {
    public float DamageOnCollision;
    public float EllipseSmallRadius;
    public float EllipseBigRadius;
    public float EllipseCenterX;
    public float EllipseCenterY;
    public float MeteorVelocity;
    public float EllipseTilt;
    public float InitialEllipseAngle;
    public float MeteorRotationSpeed;

    private bool IsMoving = false;
    private float TotalTimePast = 0.0f;
    private float TimePast = 0.0f;

    public Transform collisionVisualPrefab;

    void Start () {
        base.Start();
        TeamId = int.MaxValue;
        // X follows cos(angle) and y follows sin(angle + tilt), so the tilt shifts the y phase.
        // Example: angle 0, tilt 0 gives (centerX + bigRadius, centerY).
        float xPoint = EllipseCenterX + EllipseBigRadius * Mathf.Cos(InitialEllipseAngle);
        float yPoint = EllipseCenterY + EllipseSmallRadius * Mathf.Sin(InitialEllipseAngle + EllipseTilt);
        transform.position = new Vector3(xPoint, yPoint);

        var moveTriggers = FindObjectOfType<EventSystem>().GetComponent<MoveEventTriger>();
        moveTriggers.onStartMove.AddListener(StartMove);
        moveTriggers.onStoptMove.AddListener(StopMove);
    }

    private void StartMove()
    {
        IsMoving = true;
        TimePast = 0.0f;
    }

    /// <summary>
    /// A move that ends early is padded up to two seconds, and Update is called once while IsMoving
    /// is still true so the meteor jumps to where a full move would leave it. Example: TimePast 1.5
    /// adds 0.5.
    /// </summary>
    private void StopMove()
    {
        if (TimePast < 2.0f)
        {
            TotalTimePast += 2.0f - TimePast;
            TimePast = 2.0f;
            Update();
        }

        IsMoving = false;
    }

    public override void Hit(float dmg, float crit_mod, byte shell_owner_idx, Transform hit_by)
    {
    }

    void Update ()
    {
        if (IsMoving)
        {
            if (TimePast < 2.0f)
            {
                TimePast       += Time.deltaTime;
                TotalTimePast  += Time.deltaTime;

                // Trims the overshoot past a full two seconds by rounding the total down to a
                // multiple of 2. Example: 4 + 2.03 = 6.03 becomes 6.
                if (TimePast > 2.0f)
                {
                    TotalTimePast  -= TotalTimePast % 2;
                }
            }
            
            // The angle is in radians. After a full lap, time resets to 0 so the meteor restarts
            // from InitialEllipseAngle. Example: velocity 0.5 finishes a lap after about 12.57 s,
            // which is a little over six moves.
            float degree = InitialEllipseAngle + MeteorVelocity * TotalTimePast;
            if (degree > 2 * Mathf.PI + InitialEllipseAngle)
            {
                degree = InitialEllipseAngle ;
                TotalTimePast = 0.0f;
            }

            float xPoint = EllipseCenterX + EllipseBigRadius * Mathf.Cos(degree);
            float yPoint = EllipseCenterY + EllipseSmallRadius * Mathf.Sin(degree + EllipseTilt);
            transform.position = new Vector3 (xPoint, yPoint);
            // The spin, in degrees, grows with total time and so also starts again after each lap.
            transform.rotation = Quaternion.Euler(0, 0, MeteorRotationSpeed * TotalTimePast);
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collisionVisualPrefab == null) return;

        var ship = collision.gameObject.GetComponent<ShipScript>();

        if (ship == null) return;

        // Only the first contact point gets a visual.
        ContactPoint2D[] contacts = new ContactPoint2D[1];
        if (collision.GetContacts(contacts) > 0)
        {
            Instantiate(collisionVisualPrefab, contacts[0].point, Quaternion.Euler(0, 0, 0));
        }
    }
}
