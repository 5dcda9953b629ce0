using UnityEngine;

/// <summary>
/// The battle camera. While is_moving, one finger (or the mouse with the left button) drags the
/// view and two fingers pinch to zoom; zoom is the camera's z. While FollowingPlayerShip, it glides
/// to ThisPlayerShip and to the FollowTargetZoom depth; a drag stops following.
/// </summary>
public class CameraMove : MonoBehaviour
{
    public bool is_moving = true;
    public Transform ThisPlayerShip;
    public bool FollowingPlayerShip = false;
    /// <summary>
    /// The camera z while following (negative: the distance in front of the ships' plane).
    /// </summary>
    public float FollowTargetZoom = -30f;
    /// <summary>
    /// Fraction per second of the way to the follow position covered each frame.
    /// </summary>
    public float FollowZoomSpeed = 2f;

    /// <summary>
    /// World z units per screen pixel of pinch.
    /// </summary>
    public float ZoomSpeed = 0.1f;
    public float NearestZoom = -10f;
    public float FarthestZoom = -100f;
    /// <summary>
    /// Screen pixels a press must move before it counts as a drag.
    /// </summary>
    public float DragThreshold = 3f;

    private Camera ThisCamera;
    private bool IsMouseDragging = false;
    private bool IsMouseDragStarted = false;
    private bool IsPointDrag = false;
    private Vector2 LastMousePosition;

    void Awake()
    {
        ThisCamera = GetComponent<Camera>();
    }

    void Update()
    {
        // is_moving locks the player's drag and zoom only; following goes on (the training
        // freezes the view while the camera still follows the ship or the target).
        if (!is_moving)
        {
            IsMouseDragging = false;
        }
        else if (Input.touchCount >= 2)
        {
            Touch touch_zero = Input.GetTouch(0);
            Touch touch_one = Input.GetTouch(1);
            Vector2 touch_zero_prev = touch_zero.position - touch_zero.deltaPosition;
            Vector2 touch_one_prev = touch_one.position - touch_one.deltaPosition;
            float prev_distance = (touch_zero_prev - touch_one_prev).magnitude;
            float distance = (touch_zero.position - touch_one.position).magnitude;
            // Fingers apart bring the camera nearer.
            Zoom((distance - prev_distance) * ZoomSpeed);
            IsMouseDragging = false;
        }
        else if (Input.touchCount == 1)
        {
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Moved && touch.deltaPosition.magnitude > 0f)
            {
                Pan(touch.deltaPosition);
            }
            IsMouseDragging = false;
        }
        else
        {
            UpdateMouseDrag();
        }

        if (FollowingPlayerShip && ThisPlayerShip)
        {
            Vector3 position = transform.position;
            Vector3 target = new Vector3(ThisPlayerShip.position.x, ThisPlayerShip.position.y, FollowTargetZoom);
            float part = Mathf.Clamp01(FollowZoomSpeed * Time.deltaTime);
            transform.position = position + (target - position) * part;
        }
    }

    void UpdateMouseDrag()
    {
        Vector2 mouse_position = Input.mousePosition;
        if (!Input.GetMouseButton(0))
        {
            IsMouseDragging = false;
            return;
        }
        if (!IsMouseDragging)
        {
            IsMouseDragging = true;
            IsMouseDragStarted = false;
            // A press on a ship's moving point drags the point (DragAndDrop), not the view.
            IsPointDrag = IsOnMovingPoint(mouse_position);
            LastMousePosition = mouse_position;
            return;
        }
        if (IsPointDrag)
            return;

        Vector2 delta = mouse_position - LastMousePosition;
        // Small shakes of a press are not a drag, so a tap does not stop following.
        if (!IsMouseDragStarted && delta.magnitude < DragThreshold)
            return;

        IsMouseDragStarted = true;
        LastMousePosition = mouse_position;
        if (delta.magnitude > 0f)
        {
            Pan(delta);
        }
    }

    bool IsOnMovingPoint(Vector2 screen_position)
    {
        foreach (DragAndDrop point in FindObjectsOfType<DragAndDrop>())
        {
            Collider2D point_collider = point.GetComponent<Collider2D>();
            if (!point.enabled || point_collider == null || ThisCamera == null)
                continue;
            Vector3 screen = screen_position;
            screen.z = point.transform.position.z - transform.position.z;
            if (point_collider.OverlapPoint(ThisCamera.ScreenToWorldPoint(screen)))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Moves the view with the finger: the world under it stays under it.
    /// </summary>
    void Pan(Vector2 screen_delta)
    {
        FollowingPlayerShip = false;
        float world_per_pixel = GetWorldPerPixel();
        Vector3 position = transform.position;
        position.x -= screen_delta.x * world_per_pixel;
        position.y -= screen_delta.y * world_per_pixel;
        transform.position = position;
    }

    void Zoom(float z_delta)
    {
        Vector3 position = transform.position;
        position.z = Mathf.Clamp(position.z + z_delta, FarthestZoom, NearestZoom);
        transform.position = position;
        // Zooming while following keeps the new depth instead of gliding back.
        if (FollowingPlayerShip)
        {
            FollowTargetZoom = position.z;
        }
    }

    float GetWorldPerPixel()
    {
        float field_of_view = ThisCamera ? ThisCamera.fieldOfView : 60f;
        float distance = Mathf.Abs(transform.position.z);
        if (distance < 1f)
            distance = 1f;
        float screen_height = Screen.height > 0 ? Screen.height : 1;
        return 2f * distance * Mathf.Tan(field_of_view * 0.5f * Mathf.Deg2Rad) / screen_height;
    }
}
