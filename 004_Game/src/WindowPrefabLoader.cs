/*
 * Holds a window prefab set in the Inspector and returns its component of the requested type,
 * logging an error when the prefab is unset or lacks that component.
 */
#region

using UnityEngine;

#endregion

public class WindowPrefabLoader : MonoBehaviour
{
    [SerializeField] private GameObject windowPrefab;

    public T GetWindowPrefabAsType<T>() where T : Object
    {
        if (windowPrefab == null)
        {
            Debug.LogErrorF("WindowPrefabLoader: cannot get window prefab. Is NULL.");
            return null;
        }

        var result = windowPrefab.GetComponent<T>();

        if (result == null)
        {
            Debug.LogErrorF("WindowPrefabLoader: cannot cast window prefab {0} to type {1}", windowPrefab.name, typeof(T));
        }

        return result;
    }
}
