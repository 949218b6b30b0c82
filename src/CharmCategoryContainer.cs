using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// The C# class for the charm category container. This is the horizontal grid display on the charm keyboard of all
/// charms in a specific category. This handles setting the charms and category icon on the category container.
/// </summary>
public class CharmCategoryContainer : MonoBehaviour
{
	/// <summary>
	/// The Category Description for this category container. This gets set when you call <see cref="SetCategoryAndCharms(CharmCategoryDescription, List{CharmDescription})"/>
	/// </summary>
	public CharmCategoryDescription categoryDescription { get; private set; }

	/// <summary>
	/// The category width as calculated based on the number of charms in the container and the width/spacing of the grid. This is
	/// the exact width of this category container.
	/// </summary>
	public float categoryWidth { get; private set; }


	// The category layout icon transform parent gameobject
	[SerializeField]
	private Transform categoryIconParent;

	// The grid layout group component on the container
	[SerializeField] 
	private GridLayoutGroup charmGrid;

	// The layout component attached to the container
	[SerializeField]
	private LayoutElement layoutElement;

	// The game object that makes up our category divider bar
	[SerializeField]
	private RectTransform categoryDivider;

	// The amount of charms to create per frame
	[SerializeField]
	private int maxCharmsCreatedPerFrame;

	// The charm widget prefab for instantiation 
	[SerializeField]
	private GameObject charmWidgetPrefab;

	// Category icon prefab
	[SerializeField]
	private GameObject categoryIconPrefab;



	// A counter to track the number of instantiations performed per frame
	private int instantiationCounts = 10;

	// The list of charms we will associate with this category container
	private List<CharmDescription> charmList;

    // The list of charm ids we will associate with this category container
    private List<string> charmIDList;

    // The list of charm widget components on each charm in this category container
    private List<CharmWidget> charmWidgets;

	/// <summary>
	/// Sets up a charm category container with a given category description and charm list. 
	/// This calculates the exact width of this category container for use in our Charm Keyboard
	/// 
	/// This version takes a list of charm descriptions and sets those on the charm widgets created in this category container.
	/// </summary>
	/// <param name="category">Category description we use to bind the category icon to the category container</param>
	/// <param name="charms">The charm descriptions in this category container that we want to associate with created charm widgets</param>
	public void SetCategoryAndCharms(CharmCategoryDescription category, List<CharmDescription> charms)
	{
		// The widget list is only allocated here and filled lazily by the coroutine, so it stays
		// empty until the container first scrolls into range.
		charmWidgets = new List<CharmWidget>(charms.Count);
		SetCategory(category);
		charmList = charms;
		CalculateWidth();
	}

    /// <summary>
	/// Sets up a charm category container with a given category description and charm list. 
	/// This calculates the exact width of this category container for use in our Charm Keyboard
	/// 
	/// This version takes a list of charm ID strings and sets those on the charm widgets created in this category container.
	/// </summary>
	/// <param name="category">Category description we use to bind the category icon to the category container</param>
	/// <param name="charms">The charm descriptions in this category container that we want to associate with created charm widgets</param>
	public void SetCategoryAndCharms(CharmCategoryDescription category, List<string> charmIDs)
    {
        // Only one of charmList and charmIDList is ever set per container; ShowCharms and
        // CalculateWidth pick the source by checking charmList for null.
        charmWidgets = new List<CharmWidget>(charmIDs.Count);
        SetCategory(category);
        charmIDList = charmIDs;
        CalculateWidth();
    }

    /// <summary>
    /// Shows the charms on the container by activating the charm grid and instantiating the charms 
    /// into the container if they aren't already in there
    /// </summary>
    public void ShowCharms()
	{
		charmGrid.gameObject.SetActive(true);

		// Widgets are created once and kept; later calls only reactivate the grid, so a second
		// coroutine never duplicates them.
		if(charmGrid.transform.childCount > 0)
		{
			// If the container is hidden mid-population the coroutine keeps running on the
			// inactive grid, and a later call returns here because some children already exist.
			return;
		}

        if (charmList != null)
        {
            StartCoroutine(PopulateGridWithCharms(charmList));
        }
        else
        {
            StartCoroutine(PopulateGridWithCharms(charmIDList));
        }
	}

	/// <summary>
	/// Hides the charms on the container by deactivating the charm grid
	/// </summary>
	public void HideCharms()
	{
		charmGrid.gameObject.SetActive(false);
	}

	/// <summary>
	/// Returns the list of charm widgets created in this category container
	/// </summary>
	public List<CharmWidget> GetCharmWidgets()
	{
		return charmWidgets;
	}

	/// <summary>
	/// Calculates the exact width this category container needs to learn based on the number of charms it contains,
	/// the width/spacing of the grid, and the category divider width. This sets the category container layout element's
	/// preferred width which determines the width of the container in the layout.
	/// </summary>
	private void CalculateWidth()
	{
		// The grid is filled column by column, so "rows" below is really the number of columns
		// across the width.
		int count = charmList != null ? charmList.Count : charmIDList.Count;
        int constraintCount = charmGrid.constraintCount;
		float gridCellWidth = charmGrid.cellSize.x;
		float gridSpacingHorizontal = charmGrid.spacing.x;

		// Example: 13 charms with a constraint of 4 give ceil(3.25) = 4 columns. A zero constraint
		// count would divide by zero.
		int rows = Mathf.CeilToInt((float)count / (float)constraintCount);

		// n columns have n cells and n - 1 gaps, hence the subtracted spacing. Example: 4 columns
		// of 100 with spacing 10 give 430, plus padding and the divider width.
		categoryWidth = rows * (gridCellWidth + gridSpacingHorizontal) - gridSpacingHorizontal + charmGrid.padding.horizontal + categoryDivider.rect.width;
		layoutElement.preferredWidth = categoryWidth;
	}

	/// <summary>
	/// Sets the category icon for this category container with a given category description. This instantiates 
	/// the category icon prefab and sets it in the category parent object
	/// </summary>
	/// <param name="category">The category description to set this category to</param>
	private void SetCategory(CharmCategoryDescription category)
	{
		categoryDescription = category;

		GameObject charmCategoryObject = Instantiate(categoryIconPrefab);
		CategoryIcon categoryIcon = charmCategoryObject.GetComponent<CategoryIcon>();
		categoryIcon.transform.SetParent(categoryIconParent, false);

		// Need to set the size of the icon based on the instantiated icon size not what comes from the prefab
		categoryIcon.transform.GetComponent<RectTransform>().sizeDelta = ((RectTransform)categoryIconParent).sizeDelta;
		categoryIcon.SetCategory(category);

		// Turn off the button component for these icons as they're all set when you select a charm
		Button button = categoryIcon.GetComponent<Button>();
		if(button != null)
		{
			// Header icons only display the category; disabling the button stops them from firing
			// CharmCategoryClicked and jumping the scroll.
			button.enabled = false;
		}
	}

	/// <summary>
	/// This co-routine instantiates the charm widget prefab for each charm in the given list and sets the charm data
	/// on the created widget.
	/// 
	/// This calls <see cref="CreateCharmWidget()"/> to instantiate the prefab.
	/// </summary>
	/// <param name="charms">The charms to set on the created charm widgets</param>
	private IEnumerator PopulateGridWithCharms(List<CharmDescription> charms)
	{
		int charmCount = charms.Count;

		for(int i = 0; i < charmCount; i++)
		{
			CharmWidget charmWidget = CreateCharmWidget();
			charmWidget.SetCharm(charms[i]);

			// The counter starts at 10 and is shared across both lists, so the first yield comes
			// when it reaches a multiple of maxCharmsCreatedPerFrame. Example: with 5, it yields
			// after the 1st, 6th and 11th widget. A zero setting throws here.
			if(instantiationCounts++ % maxCharmsCreatedPerFrame == 0)
			{
				yield return null;
			}
		}
	}

    /// <summary>
	/// This co-routine instantiates the charm widget prefab for each charm in the given list and sets the charm data
	/// on the created widget.
	/// 
	/// This calls <see cref="CreateCharmWidget()"/> to instantiate the prefab.
	/// </summary>
	/// <param name="charms">The charm ids to set on the created charm widgets</param>
	private IEnumerator PopulateGridWithCharms(List<string> charmIDs)
    {
        int charmCount = charmIDs.Count;

        for (int i = 0; i < charmCount; i++)
        {
            CharmWidget charmWidget = CreateCharmWidget();
            charmWidget.SetCharm(charmIDs[i]);

            if (instantiationCounts++ % maxCharmsCreatedPerFrame == 0)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Instantiates the charm widget prefab, sets its parent to the charm grid, and caches the component
    /// to the charm widgets list
    /// </summary>
    /// <returns>The instantiated charm widget</returns>
    private CharmWidget CreateCharmWidget()
	{
		GameObject charmObject = Instantiate(charmWidgetPrefab);
		CharmWidget charmWidget = charmObject.GetComponent<CharmWidget>();
		// The widget is cached before parenting so GetCharmWidgets lists it even while population
		// is still running.
		charmWidgets.Add(charmWidget);
				
		charmWidget.transform.SetParent(charmGrid.transform, false);
		return charmWidget;
	}
}
