// Stand-in for BitStrap's Singleton<T>: the live scene instance, or a new GameObject with T when there is none.
using UnityEngine;

namespace BitStrap
{
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if ((Object)instance == null)
                {
                    instance = (T)FindObjectOfType(typeof(T));
                    if ((Object)instance == null) instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
                return instance;
            }
        }

        public virtual void OnDestroy() { }
    }
}
