/*
 * Trail whose LifeTime counts down only while a move runs, so it pauses between moves. Once the
 * time is used up it plays its Animation, and OnAnimationFinish destroys the root object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TrailScript : MonoBehaviour {
    public float LifeTime;
    private bool IsMoving;
    private MoveEventTriger moveTriggers;

    void Start () {
        // Counts from creation without waiting for a move start.
        IsMoving = true;
		moveTriggers = FindObjectOfType<EventSystem>().GetComponent<MoveEventTriger>();
        moveTriggers.onStartMove.AddListener(StartMove);
        moveTriggers.onStoptMove.AddListener(StopMove);
    }

    private void StartMove()
    {
        IsMoving = true;
    }

    private void StopMove()
    {
        IsMoving = false;
    }

    void OnDestroy()
    {
        if (moveTriggers != null)
        {
            moveTriggers.onStartMove.RemoveListener(StartMove);
            moveTriggers.onStoptMove.RemoveListener(StopMove);
        }
    }

    void OnAnimationFinish()
    {
        Destroy(transform.root.gameObject);
    }
	
	void Update ()
    {
        if (IsMoving)
        {
            LifeTime -= Time.deltaTime;
            // After expiry Play is called again every frame while moving.
            if (LifeTime <= 0)
            {
                Animation anim = GetComponent<Animation>();
                anim.Play();
            }
        }
    }
}
