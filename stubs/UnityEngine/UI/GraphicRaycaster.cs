// Stand-in for the Unity engine (UnityEngine.UI): GraphicRaycaster. Nothing is laid out, so the host says what UI is under the pointer. Draws nothing.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Nothing is laid out on a screen here, so a pointer hits only the UI object that the
    /// host says is under it (UnderPointer), while it taps a control; otherwise Raycast adds no
    /// result and the game treats the touch as reaching the world.</summary>
    public class GraphicRaycaster : BaseRaycaster
    {
        /// <summary>Host side (not Unity API): the UI object under the pointer, or null for none.</summary>
        public static GameObject UnderPointer;

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            if (UnderPointer && UnderPointer.activeInHierarchy)
                resultAppendList.Add(new RaycastResult { gameObject = UnderPointer });
        }
    }
}
