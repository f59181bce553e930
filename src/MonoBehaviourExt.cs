using UnityEngine;

public static class MonoBehaviourExt
{
    /// <summary>
    /// Instantiates prefab (a component or a GameObject) and sets the new object's active state.
    /// </summary>
    public static T CustomInstantiate<T>(this MonoBehaviour owner, T prefab, bool isActive) where T : Object
    {
        T item = Object.Instantiate(prefab);
        GameObject itemObject = item is Component ? (item as Component).gameObject : item as GameObject;
        if (itemObject != null)
        {
            itemObject.SetActive(isActive);
        }
        return item;
    }
}
