using UnityEngine;

/// <summary>
/// Marks the object whose children are masked to its bounds (required by ConstellationController).
/// </summary>
public class MaskController : MonoBehaviour
{
}
