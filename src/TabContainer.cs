using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of tab buttons over their pages: the page of the selected tab is shown and the others are
/// hidden. Button i selects page i.
/// </summary>
public class TabContainer : MonoBehaviour
{
    [SerializeField] private Button[] tabButtons;
    [SerializeField] private GameObject[] tabPages;

    private int selectedIndex = -1;

    /// <summary>
    /// Raised after a click on a tab button has changed the selection; Select alone does not raise it.
    /// </summary>
    public event Action tabClicked;

    void Awake()
    {
        for (int i = 0; i < tabButtons.Length; i++)
        {
            int index = i;
            tabButtons[i].onClick.AddListener(() => OnTabButtonClicked(index));
        }
    }

    public void Select(int index)
    {
        selectedIndex = index;
        for (int i = 0; i < tabPages.Length; i++)
        {
            tabPages[i].SetActive(i == index);
        }
    }

    /// <summary>
    /// The page of the selected tab, or null before any selection.
    /// </summary>
    public GameObject GetSelectedTab()
    {
        return selectedIndex < 0 ? null : tabPages[selectedIndex];
    }

    private void OnTabButtonClicked(int index)
    {
        Select(index);
        if (tabClicked != null)
        {
            tabClicked();
        }
    }
}
