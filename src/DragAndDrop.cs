using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// On the ship's moving point (MovingArea/End_C): the player drags it with the mouse or a finger,
/// and it stays inside the moving area. Not while a move is playing.
/// </summary>
public class DragAndDrop : MonoBehaviour
{
    PolygonCollider2D movingArea;
    Collider2D pointCollider;
    MoveEventTriger moveEvents;
    bool isDragging;

    void Start()
    {
        if (transform.parent != null)
        {
            movingArea = transform.parent.GetComponent<PolygonCollider2D>();
        }
        pointCollider = GetComponent<Collider2D>();

        EventSystem event_system = FindObjectOfType<EventSystem>();
        if (event_system != null)
        {
            moveEvents = event_system.GetComponent<MoveEventTriger>();
        }
    }

    void OnDisable()
    {
        isDragging = false;
    }

    /// <summary>
    /// The pointer's point on the map's plane.
    /// </summary>
    Vector3 GetPointerWorldPosition()
    {
        Camera camera = Camera.main;
        Vector3 screen = Input.mousePosition;
        screen.z = transform.position.z - camera.transform.position.z;
        return camera.ScreenToWorldPoint(screen);
    }

    void Update()
    {
        if (moveEvents != null && moveEvents.IsMoving)
        {
            isDragging = false;
            return;
        }

        if (!Input.GetMouseButton(0))
        {
            isDragging = false;
            return;
        }

        Vector3 pointer = GetPointerWorldPosition();
        if (Input.GetMouseButtonDown(0))
        {
            // A drag starts only on the point itself.
            isDragging = pointCollider != null && pointCollider.OverlapPoint(pointer);
        }

        // Outside the moving area the point stays where it last was inside.
        if (isDragging && (movingArea == null || movingArea.OverlapPoint(pointer)))
        {
            transform.position = new Vector3(pointer.x, pointer.y, transform.position.z);
        }
    }
}
