using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every charm of the charm categories, in category order, and the charms by name.
/// </summary>
public class CharmList
{
    private static CharmList _instance;

    public List<CharmDescription> AllItems { get; private set; }

    public Dictionary<string, CharmDescription> ItemsByName { get; private set; }

    static CharmList()
    {
        EngineLoop.Resetting += () => _instance = null;
    }

    public static CharmList instance
    {
        get
        {
            if (_instance == null)
            {
                CharmList list = new CharmList();
                list.AllItems = new List<CharmDescription>();
                list.ItemsByName = new Dictionary<string, CharmDescription>();
                foreach (CharmCategoryDescription category in CharmCategoryList.instance.categoryList)
                {
                    foreach (CharmDescription charm in category.charms)
                    {
                        list.AllItems.Add(charm);
                        list.ItemsByName[charm.name] = charm;
                    }
                }
                _instance = list;
            }
            return _instance;
        }
    }

    /// <summary>
    /// The charm with this name; null for an unknown name or a space.
    /// </summary>
    public static CharmDescription GetCharmDescription(string name)
    {
        CharmDescription charm;
        instance.ItemsByName.TryGetValue(name, out charm);
        return charm;
    }
}
