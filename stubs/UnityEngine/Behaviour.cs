// Stand-in for the Unity engine (UnityEngine): Behaviour, a component that can be enabled and disabled. Draws nothing.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                    return;
                isEnabled = value;
                if (this is MonoBehaviour mb)
                    mb.UpdateActiveState();
                else if (this is Animator animator)
                    animator.RefreshActive();
            }
        }

        public bool isActiveAndEnabled
        {
            get { return isEnabled && gameObject != null && gameObject.activeInHierarchy; }
        }
    }
}
