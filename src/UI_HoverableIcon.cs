/*
 * Scales a UI element up while the mouse is over it. IsMouseOver converts the mouse position into
 * the element's local space through the UI camera and tests it against the rect. It then sets the
 * hover or normal scale and returns the result, so callers must poll it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UI_HoverableIcon : MonoBehaviour
{
    // The vec2 point
    private Vector2 point;

    // The rect trans
    private RectTransform trans;

    // Public scales
    [SerializeField]
    private Vector3 scaleWhenHoveredOver = new Vector3(1.2f, 1.2f, 1.2f);

    public bool IsMouseOver() {
        // The RectTransform is fetched lazily on the first call.
        if (trans == null) {
            trans = GetComponent<RectTransform>();
        }

        RectTransformUtility.ScreenPointToLocalPointInRectangle(trans, Input.mousePosition, UIMaster.UICamera, out point);

        if (true == trans.rect.Contains(point)) {
            trans.localScale = scaleWhenHoveredOver;
            return true;
        }

        trans.localScale = MeldaRia.Consts.Vec3One;
        return false;
    }

    /// <summary>
    /// Uses the transform cached by IsMouseOver, so IsMouseOver must run at least once first.
    /// </summary>
    public void ResetScale() {
        trans.localScale = MeldaRia.Consts.Vec3One;
    }
}
