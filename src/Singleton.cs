using UnityEngine;

/// <summary>
/// Base of scene-wide components. Instance finds the live component of the current scene, and
/// finds it again once a scene load has destroyed the one it held.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }
            return instance;
        }
    }
}
