/*
 * Base class for ship critical effects. The component's enabled flag marks whether the effect is
 * running. It listens to move start and stop. While running, it calls Do at each move start and
 * counts down movesLeft at each move stop. At zero it reverts through Disabled and tells
 * CritController it has finished. Subclasses set movesLeft in Enabled and give their per-direction
 * weights.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class ICritical : MonoBehaviour
{
    protected const float NO_WEIGHT = 0f;
    protected const float LOW_WEIGHT = 1f;
    protected const float NORMAL_WEIGHT = 2f;
    protected const float HIGH_WEIGHT = 4f;

    public struct Weight
    {
        public float Front;
        public float Side;
        public float Rear;

    }

    public ShipScript shipController;
    public CritController critController;
    protected int movesLeft;
    private MoveEventTriger event_sysytem;

    public abstract Weight GetWeight();
    protected abstract void Do();
    protected abstract void Enabled();
    protected abstract void Disabled();
    public abstract string GetDescription();

    /// <summary>
    /// Enabled during a running move, the effect gets one extra move, so the current move does not
    /// count. Example: WeaponCrit's 2 becomes 3, and the stop of this move brings it back to 2.
    /// </summary>
    public void Enable()
    {
        enabled = true;
        Enabled();
        if (event_sysytem != null && event_sysytem.IsMoving)
        {
            movesLeft++;
        }
    }

    public void Start()
    {
        var eventSisyem = FindObjectOfType<EventSystem>();
        if (eventSisyem)
        {
            event_sysytem = eventSisyem.GetComponent<MoveEventTriger>();
            if (event_sysytem != null)
            {
                event_sysytem.onStartMove.AddListener(OnStartMove);
                event_sysytem.onStoptMove.AddListener(OnStopMove);
            }
        }

        // Starts inactive unless Enable was called first.
        enabled = movesLeft > 0;
    }

    private void OnDestroy()
    {
        if (event_sysytem != null)
        {
            event_sysytem.onStartMove.RemoveListener(OnStartMove);
            event_sysytem.onStoptMove.RemoveListener(OnStopMove);
        }
    }

    private void OnStartMove()
    {
        if (!enabled)
        {
            return;
        }
        Do();
    }

    private void OnStopMove()
    {
        if (!enabled)
        {
            return;
        }

        // Example: movesLeft 1 finishes at the very next move stop.
        --movesLeft;
        if (movesLeft == 0)
        {
            Disabled();
            critController.EffectFinished(this);
            enabled = false;
        }
    }

    /// <summary>
    /// Disabled runs before movesLeft is reset, so an effect that reads its remaining moves while
    /// reverting still sees them.
    /// </summary>
    public void StopEffect ()
    {
        Disabled();
        enabled = false;
        movesLeft = 0;
        critController.EffectFinished(this);
    }

    public int GetMovesLeft()
    {
        return movesLeft;
    }
}
