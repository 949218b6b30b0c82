using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A charm keyboard category: its tab icon and its charms in display order, locked ones included.
/// </summary>
public class CharmCategoryDescription : ScriptableObject
{
    public Sprite icon;
    public List<CharmDescription> charms = new List<CharmDescription>();
}
