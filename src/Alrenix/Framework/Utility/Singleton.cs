using UnityEngine;

namespace Alrenix.Framework.Utility
{
    /// <summary>
    /// Scene singleton: Awake publishes the instance, then calls AwakeSingleton. Asking for a
    /// missing or destroyed instance makes a new GameObject with T on it.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    new GameObject(typeof(T).Name).AddComponent<T>();
                }
                return instance;
            }
        }

        protected virtual void Awake()
        {
            instance = (T)this;
            AwakeSingleton();
        }

        protected virtual void AwakeSingleton()
        {
        }
    }
}
