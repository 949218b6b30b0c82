using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Bejeweled;
using Bejeweled.Events;

/// <summary>
/// The logic that makes the charm keyboard function
/// </summary>
public class CharmKeyboard : MonoBehaviour
{
	// This maximum number of charms over which we will divide time in an update
	public int maxCharmsToProcessPerFrame;
	// The distance the scroll rect needs to scroll before we execute our charm activation logic
	public float scrollDistanceThreshold;
	/// <summary>
	/// Fraction of the visible width added on each side as a margin for showing categories.
	/// Example: a view of 1000 gives 200 padding and a 1400 scan window.
	/// </summary>
	public float potentiallyVisiblePaddingPercent = .2f;

	public HorizontalLayoutGroup categories;
	public LayoutGroup categoryIcons;
	public ScrollRect scrollArea;

	public CharmInputField inputField;
	public CharmInputField inputFieldSingle;

	public CharmCategoryList categoryList;
	public CharmCategoryDescription recentlyUsedCategory;

	public GameObject categoryContainerPrefab;
	public GameObject categoryIconPrefab;

	public GameObject inset;
	public GameObject insetSingle;

	// This dictionary maps the list of available charms to their respective categories
	private Dictionary<CharmCategoryDescription, List<CharmDescription>> charmCategoryMap;
	private CharmList charmList;

	// This list keeps track of the category containers and is used as the primary list for calculating the
	// charms needed to display or hide.
	private List<CharmCategoryContainer> categoryContainers;
	// List that contains the category icons we populate in the category icons grid for quick navigation
	private List<CategoryIcon> categoryIconList;

	// The actions to call when the keyboard closes or cancels
	private System.Action<List<string>> closedCallback;
	private System.Action<List<string>> cancelCallback;

	// This array tracks each category's starting x position to more quickly determine
	// which category is in range when a large set of categories moves.
	private float[] categoryPositions;
	private float totalWidthLocal;
	private float visibleWidthLocal;
	private float padding;
	private float screenWidth;
	// A flag for whether or not we can start processing the OnScroll
	// events
	private bool initialized;

	// The float value of where the scroll was the last time we counted charm visibility
	// We do less processing if the scroll hasn't beyond a certain threshold
	private float lastProcessedScrollPosition;

	// The reference to the charm input field we want to interact with
	private CharmInputField activeInputField;
	
	private void Awake()
    {
		activeInputField = inputField;
		initialized = false;
		lastProcessedScrollPosition = 0f;
    }

	private void Start()
	{
		charmList = CharmList.instance;

		StartCoroutine(CreateCategoryMapCoroutine());

		App.Instance.EventManager.RegisterListenerForEvent<CharmCategoryClicked>(OnCharmCategoryClicked);
    }

	private void OnDestroy()
	{
		App.Instance.EventManager.UnregisterListenerForEvent<CharmCategoryClicked>(OnCharmCategoryClicked);
		
		// The exit sound plays on any destruction, including close, cancel, and scene teardown.
		App.SoundManager.PlaySoundEvent(ProfileDialog.ProfileDialogIsOpen() ? AudioEventList.PLAY_CHARMS_EXITKEYBOARD_TOPROFILE : AudioEventList.PLAY_CHARMS_EXITKEYBOARD_TOINVENTORY);
	}

	/// <summary>
	/// Assigned to the OnClick for the close charm keyboard button. This has an attached AudioClickHandler
	/// to make the clicks audible
	/// </summary>
	public void OnCloseClick()
    {
		List<CharmDescription> charmDescriptions = activeInputField.GetDisplayedCharms();

		// Spaces are written out as " " so the caller gets one string per slot, in order.
		int count = charmDescriptions.Count;
		List<string> charms = new List<string>(count);
		for(int i = 0; i < count; i++)
        {
			if(charmDescriptions[i] != null)
            {
				charms.Add(charmDescriptions[i].name);
            }
			else
            {
				charms.Add(" ");
            }
		}

		// Spaces are passed on to the recently used list as well.
		App.LocalPlayer.Profile.AddRecentlyUsedCharms(charms);

		if (closedCallback != null)
		{
			closedCallback(charms);
		}
		
		// The close sound is played from OnDestroy, not here.
		Destroy(gameObject);
	}

	/// <summary>
	/// Closes the charm keyboard without providing any charms
	/// </summary>
	public void OnCancelClick()
    {
		if(cancelCallback != null)
        {
			// Cancel passes null, not an empty list, so callbacks must handle null.
			cancelCallback(null);
		}

		Destroy(gameObject);
    }

	/// <summary>
	/// The update function intended to be called from the ScrollRect's OnScroll event. 
	/// This updates charm visibility based on how close or far the charms are to the scroll window.
	/// This turns off the game objects and removes the entire charm prefab hierarchy for charms that are entirely
	/// out of display space. This turns it back on when charms return back into scope.
	/// </summary>
	public void OnScroll()
	{
		// Positions and widths are not ready until CalculateCategoryPositions has run after the
		// layout frame.
		if (!initialized)
			return;
		
		// This is the x-value for where the scroll rect left edge is at
		float scrollX = scrollArea.horizontalNormalizedPosition * (totalWidthLocal - visibleWidthLocal) - padding;

		// Don't process anything for position changes under the scroll distance threshold. If this is a long swipe
		// we will end up checking charms multiple times, but we mostly want to get rid of the check charm
		// visibility for every pixel as it moves which we were doing previously.
		if (Mathf.Abs(lastProcessedScrollPosition - scrollX) < scrollDistanceThreshold)
			return;

		lastProcessedScrollPosition = scrollX;

		// Calculate our visible threshold using the screen width + some extra padding for 
		// offscreen categories that could be partially visible
		float scrollXMax = scrollX + screenWidth;
		// visibleRangeMin adds the padding back, so it marks the real left edge of the view.
		float visibleRangeMin = scrollX + padding;
		float visibleRangeMax = visibleRangeMin + visibleWidthLocal;

		int listCount = categoryPositions.Length;

		// Because we are doing a tabbed interface display these variables keep track of the category container that is occupying the largest
		// display space on the scroll window so we can set that as the active category icon
		float maxAreaOccupied = 0f;
		CharmCategoryDescription maxCategory = null;


		// Iterate over all charm category containers
		for (int i = 0; i < listCount; i++)
		{
			// Check to see if the x positions are in between our potentially visible range
			float x = categoryPositions[i];

			// The category width is the full amount of width we take up in the layout. The categoryContainers[i].width
			// returns the width property on our container's layout element which we set when we instantiated the container
			float categoryWidth = categoryContainers[i].categoryWidth;
			float x2 = x + categoryWidth;

			// Width clipped to the real view. It goes negative for categories outside the view, so
			// they never beat a maxAreaOccupied that starts at 0.
			float areaInsideVisibleRange = categoryWidth - Mathf.Max(visibleRangeMin - x, 0) - Mathf.Max(x2 - visibleRangeMax, 0);
			float areaOccupiedRatio = areaInsideVisibleRange / visibleWidthLocal;
			if(areaOccupiedRatio > maxAreaOccupied)
			{
				maxAreaOccupied = areaOccupiedRatio;
				maxCategory = categoryContainers[i].categoryDescription;
			}

			// Shown if the left edge or the right edge falls inside the padded window, or if the
			// category spans the whole window.
			if ((x >= scrollX && x <= scrollXMax) || (x2 >= scrollX && x2 <= scrollXMax) || (x <= scrollX && x2 >= scrollXMax))
			{
				categoryContainers[i].ShowCharms();
			}
			else
			{
				categoryContainers[i].HideCharms();
			}
		}
		
		// Loop over our category icons and find the one that matches the currently filling
		for(int i = 0; i < categoryIconList.Count; i++)
        {
			CategoryIcon icon = categoryIconList[i];
			// When no category overlaps, maxCategory stays null and every icon is deactivated.
			icon.SetAsActive(icon.GetCategory() == maxCategory);
        }
	}

	/// <summary>
	/// This IE creates the category map from the inventory. It splits up a CharmCategory into the list
	/// of possible charms. This co-routine gets called at the start of this MonoBehaviour. 
	/// This co-routine handles splitting up the processing of the category map over multiple frames
	/// </summary>
	private IEnumerator CreateCategoryMapCoroutine()
	{
		int counter = 0;
		
		// Let's create our category map from our charm categories
		charmCategoryMap = new Dictionary<CharmCategoryDescription, List<CharmDescription>>();

		// Loop over all categories 
		int categoryCount = categoryList.categoryList.Count;
		for(int i = 0; i < categoryCount; i++)
        {
			CharmCategoryDescription category = categoryList.categoryList[i];
			List<CharmDescription> charms = category.charms;
			int charmCount = charms.Count;

			// This category hasn't been added, so add it
			if (!charmCategoryMap.ContainsKey(category))
			{
				// A category listed twice shares one entry, and its unlocked charms are added
				// again.
				charmCategoryMap[category] = new List<CharmDescription>();
			}

			// Loop over every charm in the category
			for (int j = 0; j < charmCount; j++)
            {
				// Get our charm description
				CharmDescription charm = charms[j];

				// Only process charms that are unlocked by the player
				// Also can't select charms that are associated with charm sets that are timelocked and unavailable

				if (App.LocalPlayer.Profile.GetInventory().IsUnlocked(charm) && charm.setDescription.IsCurrentlyAvailable())
                {
					// Add our charm description to the corresponding category
					charmCategoryMap[category].Add(charm);
				}

				counter++;

				// Spread this out over multiple frames so we don't block the UI while doing this work
				if (counter >= maxCharmsToProcessPerFrame)
				{
					// The counter carries over between categories, so the yield depends on total
					// charms processed, not on each category.
					yield return null;
					counter = 0;
				}
			}
        }

		// Contruct the recently used section by pulling the existing recently used charms and topping it off with
		// unlocked charms in the category order (Set, Group, Size)
		PopulateRecentlyUsedCategory();

		CreateCategories();
		// Wait one frame so the layout sizes the new containers before the scroll rect is reset
		// and the widths are measured.
		yield return null;
		scrollArea.horizontalNormalizedPosition = 0f;
		CalculateCategoryPositions();
		// Forces the first show pass; lastProcessedScrollPosition is still 0 at this point.
		OnScroll();

		App.SoundManager.PlaySoundEvent(AudioEventList.PLAY_CHARMS_CHARMKEYBOARD_OPEN);
	}

	/// <summary>
	/// Populates the recently used category and associated charm list by pulling data from the profile
	/// and using the charm inventory to fill in the remaining the unlocked charms.
	/// </summary>
	private void PopulateRecentlyUsedCategory()
    {
		int inventorySize = charmList.AllItems.Count;
		List<CharmDescription> recentlyUsedCharms = new List<CharmDescription>();

		List<string> recentlyUsedCharmIds = App.LocalPlayer.Profile.GetRecentlyUsedCharms();
		
		int recentlyUsedCount = recentlyUsedCharmIds.Count;
		for(int i = 0; i < recentlyUsedCount; i++)
        {
			// IDs with no matching charm, including the " " space entries, are skipped. They still
			// count toward the 12, so the top-up may add fewer charms.
			if (charmList.ItemsByName.ContainsKey(recentlyUsedCharmIds[i]))
			{
				recentlyUsedCharms.Add(charmList.ItemsByName[recentlyUsedCharmIds[i]]);
			}
		}

		// There isn't exactly 12 charms in this list we need to fill it in with unlocked charms, but don't fill
		// it with charms we already have in the list
		if(recentlyUsedCount < 12)
        {
			int index = 0;
			while(recentlyUsedCount < 12 && index < inventorySize)
            {
				CharmDescription charm = charmList.AllItems[index];
				
				// Not unlocked or already in the list, go to the next one
				if(!App.LocalPlayer.Profile.GetInventory().IsUnlocked(charm) || recentlyUsedCharmIds.Contains(charm.name))
                {
					index++;
					continue;
                }

				// Unlocked - add to the list
				recentlyUsedCharms.Add(charmList.AllItems[index]);
				recentlyUsedCount++;
				index++;
            }
        }

		charmCategoryMap[recentlyUsedCategory] = recentlyUsedCharms;
	}

	/// <summary>
	/// Calculates the starting x position for each category container
	/// in the category containers array. You must call this AFTER creating the categories. 
	/// This is called after the CreateCharmCategories loop is complete
	/// </summary>
	private void CalculateCategoryPositions()
	{
		float size = 0f;
		int categoryCount = categoryContainers.Count;

		categoryPositions = new float[categoryCount];

		for (int i = 0; i < categoryCount; i++)
		{
			categoryPositions[i] = size;
			// Each start position adds the widths and spacings before it. Example: widths 400 and
			// 300 with spacing 20 give starts 0 and 420.
			size += categoryContainers[i].categoryWidth + categories.spacing;
		}
		
		visibleWidthLocal = scrollArea.transform.GetComponent<RectTransform>().rect.width;
		// The trailing spacing is removed because there is no gap after the last category.
		totalWidthLocal = size - categories.spacing;
		padding = visibleWidthLocal * potentiallyVisiblePaddingPercent;
		screenWidth = visibleWidthLocal + padding * 2f;
		initialized = true;
	}

	/// <summary>
	/// Creates all of the category containers and icons and populates the containers
	/// with the charms. It asks the category container to calculate it's size after populating
	/// so we can keep track of these sizes to translate our grid properly 
	/// 
	/// Does not instantiate the UI for charms. The charms on these containers are instantiated lazily 
	/// anf added as needed through the OnScroll callback.
	/// </summary>
	private void CreateCategories()
	{
		int categoryCount = categoryList.categoryList.Count;

		categoryContainers = new List<CharmCategoryContainer>(categoryCount);
		categoryIconList = new List<CategoryIcon>(categoryCount);

		for (int i = 0; i < categoryCount; i++)
		{
			CharmCategoryDescription category = categoryList.categoryList[i];

			// Categories missing from the map get no icon at all. Categories that are present but
			// empty get a disabled icon and no container.
			if(charmCategoryMap.ContainsKey(category))
            {
				// Determine if there are any unlocked charms associated with this category
				bool hasCharms = charmCategoryMap[category].Count > 0;
				
				// We only want to instantiate the category container if we actually have charms that the player
				// has unlocked so we don't just create empty spots in the container when you visit the charm keyboard.

				if (hasCharms)
				{
					// Instantiate the category container and parent it under the visible category container
					GameObject charmCategoryContainerObject = Instantiate(categoryContainerPrefab);
					CharmCategoryContainer catContainer = charmCategoryContainerObject.GetComponent<CharmCategoryContainer>();
					catContainer.transform.SetParent(categories.transform, false);
					// Container indices match categoryPositions only because containers are added
					// in this same order.
					catContainer.SetCategoryAndCharms(category, charmCategoryMap[category]);

					// Add our category container to the list for caching
					categoryContainers.Add(catContainer);
				}
				
				// Instantiate our category icon regardless, we disable it if we don't have charms to show
				GameObject charmCategoryObject = Instantiate(categoryIconPrefab);
				CategoryIcon categoryIcon = charmCategoryObject.GetComponent<CategoryIcon>();
				categoryIcon.transform.SetParent(categoryIcons.transform, false);
				categoryIcon.SetCategory(category);

				Button iconButton = charmCategoryObject.GetComponent<Button>();
				// Make it non-interactable if there are no charms for this category
				iconButton.interactable = hasCharms;

				// Add our category icon to the list for caching
				categoryIconList.Add(categoryIcon);
			}
		}
	}

	/// <summary>
	/// This allows us to navigate the Charm Keyboard tabs by category
	/// </summary>
	/// <param name="category">The category description for the category we want to move to</param>
	public void JumpToCategory(CharmCategoryDescription category)
	{
		// Find the corresponding category container to get the width out
		// since the categories are different sizes, but the relative index is our position
		// in the categoryPositions array
		int containerIndex = -1;
		int categoryCount = categoryContainers.Count;

		// Icons for empty categories cannot be clicked, so a missing container simply leaves the
		// scroll position unchanged.
		for(int i = 0; i < categoryCount; i++)
        {
			if(category == categoryContainers[i].categoryDescription)
            {
				containerIndex = i;
				break;
            }
        }

		if(containerIndex != -1)
        {
			//The starting position of the category
			float x = categoryPositions[containerIndex];

			//This is the viewable area of the view panel
			float viewWidth = ((RectTransform)scrollArea.transform).rect.width;

			//The grid width is going to be the preferred width given to us by the grid layout, but clamped to atleast the width of the view panel so
			// we don't discard a category by putting it out of bounds
			float gridWidth = categories.preferredWidth - viewWidth - categories.padding.left - categories.padding.right;
			// Clamping to at least the view width keeps small content from producing ratios far
			// above 1.
			gridWidth = Mathf.Max(gridWidth, viewWidth);

			//Calculate our new normalized scroll position and move to it
			float finalPosition = x / gridWidth;
			scrollArea.horizontalNormalizedPosition = finalPosition;
		}
	}

	/// <summary>
	/// Event handler for whenever a category gets clicked on
	/// </summary>
	private void OnCharmCategoryClicked(CharmCategoryClicked eventData)
	{
		JumpToCategory(eventData.category);
	}

	/// <summary>
	/// Sets the callback to fire when the keyboard closes
	/// </summary>
	public void SetKeyboardClosedCallback(System.Action<List<string>> callback)
	{
		this.closedCallback = callback;
	}

	/// <summary>
	/// Sets the callback to fire when the user cancels out of the keyboard
	/// </summary>
	public void SetKeyboardCancelCallback(System.Action<List<string>> callback)
    {
		this.cancelCallback = callback;
	}

	/// <summary>
	/// Sets the character input limit on the number of charms the user can select. If you set the
	/// limit to 1, this activates the charm keyboard in single mode
	/// </summary>
	/// <param name="limit">The number of charms the user can select</param>
	public void SetInputLimit(int limit)
    {
		// Both fields get the limit, but only the active one is shown and read on close.
		bool singleCharm = limit == 1;

		// Key alignment is different for this charm input field, so change it out
		inputField.gameObject.SetActive(!singleCharm);
		inputFieldSingle.gameObject.SetActive(singleCharm);

		activeInputField = singleCharm ? inputFieldSingle : inputField;
		inputField.maxCharmsDisplayed = limit;
		inputFieldSingle.maxCharmsDisplayed = limit;

		inset.SetActive(!singleCharm);
		insetSingle.SetActive(singleCharm);
	}
}
