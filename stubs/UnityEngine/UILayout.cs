// Stands in for Unity's UnityEngine.UI layout (layout groups, LayoutRebuilder): settings kept, no layout is computed.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        public TextAnchor childAlignment
        {
            get { return m_ChildAlignment; }
            set { m_ChildAlignment = value; }
        }
    }

    public class VerticalLayoutGroup : LayoutGroup
    {
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Nothing to rebuild: the stand-in keeps no computed layout.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
