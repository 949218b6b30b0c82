using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The charm chest colors; the first is the fallback.
/// </summary>
public class CharmColorList : ScriptableObject
{
    private const string ResourceFile = "AllCharmColors_List";

    private static CharmColorList _instance;

    public List<CharmColor> Items;

    static CharmColorList()
    {
        EngineLoop.Resetting += () => _instance = null;
    }

    public static CharmColorList instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Resources.Load<CharmColorList>(ResourceFile);
            }
            return _instance;
        }
    }

    public CharmColor GetRandomCharmColor()
    {
        return Items[Random.Range(0, Items.Count)];
    }

    /// <summary>
    /// The color of this name, in any letter case, or null.
    /// </summary>
    public CharmColor GetCharmColor(string name)
    {
        return Items.Find(color => string.Equals(color.name, name, System.StringComparison.OrdinalIgnoreCase));
    }
}
