/*
 * Generic base that gives each MonoBehaviour subclass T one static instance. The instance is found
 * lazily in the scene and cached in a field shared by every caller of T.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
    protected static T instance;

    public static T I {
        get {
            if (instance == null)
                instance = FindObjectOfType<T>();
            return instance;
        }
    }
    public static T AutoInstance {
        get {
            if (instance == null)
                instance = FindObjectOfType<T>();
            // If the scene has no T, a new GameObject named after T's full type name is created
            // with T attached.
            if (instance == null || !instance.gameObject) {
                GameObject holder = new GameObject(typeof(T).FullName, typeof(T));
                instance = holder.GetComponent<T>();
            }
            return instance;
        }
    }

    public void SetInstance (T i) {
        instance = i;
    }
    protected bool CheckInstance () {
        return instance != null;
    }
}
