// Stand-in for the Unity engine (UnityEngine.UI): GraphicRaycaster. Nothing is drawn, so nothing is hit. Draws nothing.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Nothing is laid out on a screen here, so a pointer hits no graphic: Raycast adds no
    /// result and the game treats every touch as reaching the world. Buttons are pressed with
    /// button.onClick.Invoke().</summary>
    public class GraphicRaycaster : BaseRaycaster
    {
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
        }
    }
}
