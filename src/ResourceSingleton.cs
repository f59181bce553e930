using UnityEngine;

/// <summary>
/// A component whose one instance is its prefab in Resources, named as the type, loaded on first
/// use.
/// </summary>
public class ResourceSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.Load<T>(typeof(T).Name);
            }
            return instance;
        }
    }
}
