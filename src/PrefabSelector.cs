/*
 * Chooses MobilePrefab on mobile and WebGLPrefab otherwise, deactivating both before activating
 * the choice; SelectPrefab returns a component from it.
 */
using UnityEngine;

public class PrefabSelector : MonoBehaviour
{
    public GameObject MobilePrefab;
    public GameObject WebGLPrefab;

    private GameObject activePrefab;

    void Awake()
    {
        activePrefab = UnityPlatform.StaticUnityPlatform.Get().IsMobile() ? MobilePrefab : WebGLPrefab;

        MobilePrefab.SetActive(false);
        WebGLPrefab.SetActive(false);
        activePrefab.SetActive(true);
    }

    public T SelectPrefab<T>()
    {
        return activePrefab.GetComponent<T>();
    }
}
