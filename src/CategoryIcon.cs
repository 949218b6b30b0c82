using UnityEngine;
using UnityEngine.UI;
using Bejeweled;
using Bejeweled.Events;

/// <summary>
/// Handles the logic for the individual category icons in the charm keyboard.
/// </summary>
public class CategoryIcon : MonoBehaviour
{
	// Category image component
	public Image categoryImage;
	// Active background component
	public GameObject activeBackground;

	// Category Description object
	private CharmCategoryDescription categoryDescription;

	/// <summary>
	/// Sets the given Category Description on the Category Icon. This dictates what icon will be displayed
	/// and what category will be navigated to when selected.
	/// </summary>
	/// <param name="category">The category to set</param>
	public void SetCategory(CharmCategoryDescription category)
	{
		// The icon reads from this description on every click, so it must be set before the icon
		// is shown; a null category fails on the next line.
		categoryDescription = category;
		categoryImage.sprite = categoryDescription.icon;

		// Icons always start inactive; the keyboard lights one up on its next scroll pass.
		SetAsActive(false);
	}

	/// <summary>
	/// Returns the category description associated with this Category Icon
	/// </summary>
	/// <returns></returns>
	public CharmCategoryDescription GetCategory()
	{
		return categoryDescription;
	}

	/// <summary>
	/// Fires the charm category clicked event to the rest of the game
	/// Source is the charm keyboard clicking the category icon
	/// </summary>
	public void OnClick()
	{
		// A new event object is sent per click, so listeners never share state between clicks.
		CharmCategoryClicked eventData = new CharmCategoryClicked();
		eventData.category = categoryDescription;

		App.Instance.EventManager.SendEvent<CharmCategoryClicked>(eventData);
	}

	/// <summary>
	/// Activates the background of the category icon indicating this category is in view
	/// </summary>
	/// <param name="active">To set the object active or inactive</param>
	public void SetAsActive(bool active)
	{
		activeBackground.SetActive(active);
	}
}
