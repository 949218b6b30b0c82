using UnityEngine;

/// <summary>
/// Lays its children out in a grid (the celebration's item row).
/// </summary>
public class UIGrid : MonoBehaviour
{
}
