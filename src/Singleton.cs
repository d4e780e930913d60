using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
    static T mInstance;

    // The one of the scene loaded now: a destroyed one is looked up again.
    public static T Instance {
        get {
            if (!mInstance) {
                mInstance = FindObjectOfType<T>();
            }
            return mInstance;
        }
    }
}
