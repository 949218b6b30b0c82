using UnityEngine;

/// <summary>
/// The root of a constellation's prefab, which a constellation description names.
/// </summary>
public class ConstellationLoader : MonoBehaviour
{
}
