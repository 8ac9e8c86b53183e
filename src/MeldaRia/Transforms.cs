using System.Text;
using UnityEngine;

namespace MeldaRia
{
    /// <summary>
    /// Transform helpers. The extension forms (transform.ResetTransform() and the like) are in
    /// HatchiUtils, in the global namespace.
    /// </summary>
    public static class Transforms
    {
        /// <summary>
        /// The path from the root, e.g. "Canvas/MainMenu/Button", for log messages.
        /// </summary>
        public static string GetFullName(Transform _transform)
        {
            if (_transform == null)
            {
                return "null";
            }
            StringBuilder sb = new StringBuilder(_transform.name);
            for (Transform parent = _transform.parent; parent != null; parent = parent.parent)
            {
                sb.Insert(0, parent.name + "/");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Makes the transform a child of _parent sitting at its origin, unrotated and unscaled.
        /// </summary>
        public static void ParentAndResetTransform(Transform _transform, Transform _parent)
        {
            _transform.SetParent(_parent, false);
            ResetTransform(_transform);
        }

        /// <summary>
        /// Local position zero, local rotation identity, local scale one.
        /// </summary>
        public static void ResetTransform(Transform _transform)
        {
            _transform.localPosition = Consts.Vec3Zero;
            _transform.localRotation = Consts.identity;
            _transform.localScale = Consts.Vec3One;
        }

        /// <summary>
        /// Destroys every child of the transform.
        /// </summary>
        public static void RemoveAllChildren(Transform _transform)
        {
            for (int i = _transform.childCount - 1; i >= 0; i--)
            {
                Object.Destroy(_transform.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// Puts the transform's object and all its descendants on the layer.
        /// </summary>
        public static void SetLayerRecursively(Transform _transform, int _layer)
        {
            _transform.gameObject.layer = _layer;
            for (int i = 0; i < _transform.childCount; i++)
            {
                SetLayerRecursively(_transform.GetChild(i), _layer);
            }
        }
    }
}
