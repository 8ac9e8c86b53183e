// Stand-in for ClockStone Audio Toolkit: SingletonMonoBehaviour<T>, the one live component of a type, found or created on first use.
namespace ClockStone
{
    public abstract class SingletonMonoBehaviour<T> : UnityEngine.MonoBehaviour where T : SingletonMonoBehaviour<T>
    {
        static T instance;

        /// <summary>
        /// The live component of type T; if none exists, one is created on a new GameObject.
        /// </summary>
        public static T Instance
        {
            get
            {
                if (!DoesInstanceExist())
                {
                    instance = new UnityEngine.GameObject(typeof(T).Name).AddComponent<T>();
                }
                return instance;
            }
        }

        public static bool DoesInstanceExist()
        {
            if (instance == null)
            {
                T[] found = FindObjectsOfType<T>();
                instance = found.Length > 0 ? found[0] : null;
            }
            return instance != null;
        }
    }
}
