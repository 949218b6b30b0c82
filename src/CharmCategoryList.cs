using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The charm categories in tab order. The content asset holds every charm, each in its category.
/// </summary>
public class CharmCategoryList : ScriptableObject
{
    private const string ResourceFile = "AllCharmCategories_List";

    private static CharmCategoryList _instance;

    public List<CharmCategoryDescription> categoryList;

    static CharmCategoryList()
    {
        EngineLoop.Resetting += () => _instance = null;
    }

    public static CharmCategoryList instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Resources.Load<CharmCategoryList>(ResourceFile);
            }
            return _instance;
        }
    }
}
