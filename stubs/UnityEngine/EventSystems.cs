// Stands in for Unity's UnityEngine.EventSystems: the EventSystem component, UIBehaviour and pointer clicks.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Base of the UI components.
    /// </summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Enabled and on an object active in the hierarchy.
        /// </summary>
        public virtual bool IsActive()
        {
            return enabled && gameObject.activeInHierarchy;
        }
    }

    /// <summary>
    /// No input is read from a device: the host clicks by calling a control's OnPointerClick.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        private static List<EventSystem> m_EventSystems = new List<EventSystem>();

        /// <summary>
        /// The first enabled EventSystem, or null when none is.
        /// </summary>
        public static EventSystem current
        {
            get
            {
                // Unloaded objects leave without OnDisable when the engine is reset.
                m_EventSystems.RemoveAll(e => e == null);
                return m_EventSystems.Count > 0 ? m_EventSystems[0] : null;
            }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
        }

        private void OnEnable()
        {
            if (!m_EventSystems.Contains(this))
            {
                m_EventSystems.Add(this);
            }
        }

        private void OnDisable()
        {
            m_EventSystems.Remove(this);
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0
        }

        public InputButton button = InputButton.Left;

        /// <summary>
        /// Screen position of the pointer, set by whoever raises the event (the host).
        /// </summary>
        public Vector2 position;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}
