using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Bejeweled;
using Bejeweled.Events;



/// <summary>
/// This is the UI widget in the Charm Keyboard that contains how many ever charms are selected to create this charm string.
/// </summary>
public class CharmInputField : MonoBehaviour
{
    // The audio event for the charm selection sound
    private const string CharmSelectedAudioEvent = "Play_Charms_CharmKeyboard_SelectCharm";

	// The maximum number of charms this input field can display
	public int maxCharmsDisplayed;
	// The display grid that holds all of our charms as we add them
	public LayoutGroup displayGrid;
	// The prefab to point to for instantiating charm widgets in the display grid
	public GameObject charmPrefab;


	// The keeps track of the number of charms in the display grid
	private int charmCount;

	// This list contains the game object reference to the charm widget prefab for each charm added to the display grid
	private List<GameObject> displayedCharms = new List<GameObject>();

	// This list is the list of charm descriptions for each charm widget added to the display.
	// We cache this so we have access to the charm data after passing this information off to the equipped charm string
	private List<CharmDescription> displayedCharmDescriptions = new List<CharmDescription>();

	
	/// <summary>
	/// Called when the Charm keyboard opens up, to attach event hosts
	/// </summary>
	private void Start()
	{
		// Every active input field registers, so in single mode the hidden field also gets clicks;
		// AddCharm still runs on it but skips the sound while it is inactive.
		App.Instance.EventManager.RegisterListenerForEvent<CharmClicked>(OnCharmClicked);
	}

	/// <summary>
	/// Called when the Charm keyboard closes to remove event hooks
	/// </summary>
	private void OnDestroy()
	{
		App.Instance.EventManager.UnregisterListenerForEvent<CharmClicked>(OnCharmClicked);
	}

	/// <summary>
	/// Triggered whenever a charm widget is clicked. This fires a charm clicked event and
	/// = pulls the charm data of the charm widget that was clicked so we can add it to the display grid
	/// </summary>
	/// <param name="eventData">The charm event data from the charm widget clicked</param>
	private void OnCharmClicked(CharmClicked eventData)
	{
		// A null event or a null description is stored as a space entry.
		AddCharm(eventData == null ? null : eventData.description);
	}

	/// <summary>
	/// Clears all the charms from the display grid
	/// </summary>
	public void Clear()
	{
		if (displayedCharmDescriptions == null) return;

		// Each backspace removes one entry, so this ends once the list is empty; charmCount and
		// the list count move together.
		while(displayedCharmDescriptions.Count > 0)
        {
			OnBackspaceClicked();
        }
	}

	/// <summary>
	/// Clears the last charm added to the display grid
	/// </summary>
	public void OnBackspaceClicked()
	{
		if(charmCount > 0)
		{
			charmCount--;
			// charmCount, displayedCharms and displayedCharmDescriptions are kept at the same
			// length, so the last index is charmCount after the decrement.
			Destroy(displayedCharms[charmCount]);
			displayedCharmDescriptions.RemoveAt(charmCount);
			displayedCharms.RemoveAt(charmCount);
		}
	}

	/// <summary>
	/// Adds a charm with a null charm description to the display grid to represent a space
	/// </summary>
	public void OnSpaceClicked()
	{
		OnCharmClicked(null);
	}

	/// <summary>
	/// Returns the list of displayed charms in this input field
	/// </summary>
	public List<CharmDescription> GetDisplayedCharms()
	{
		return displayedCharmDescriptions;
	}

	/// <summary>
	/// Adds the charms in the given list to the display grid
	/// </summary>
	/// <param name="displayedCharms">The charms we want to add to the display grid via a list of charm descriptions</param>
	public void SetDisplayedCharms(List<CharmDescription> displayedCharms)
	{
		for (int i = 0; i < displayedCharms.Count; i++)
		{
			CharmDescription charmDesc = displayedCharms[i];
			// Restoring charms from a description list is silent; the ID overload plays a sound
			// for each charm.
			AddCharm(charmDesc, false);
		}
	}

    /// <summary>
	/// Adds the charms in the given list to the display grid
	/// </summary>
	/// <param name="displayedCharms">The charms we want to add to the display grid via a list of charm ID strings</param>
	public void SetDisplayedCharms(List<string> displayedCharms)
    {
        for (int i = 0; i < displayedCharms.Count; i++)
        {
			// Get the charm description via its string name
			CharmDescription charmDesc = CharmList.GetCharmDescription(displayedCharms[i]);
            AddCharm(charmDesc, true);
        }
    }

    /// <summary>
    /// This is the actual add charm function. This instantiates charm widget for the given description and moves it into the
    /// charm display grid.
    /// </summary>
    /// <param name="charmDesc">The description of the charm we want to add, or null for a space</param>
    private void AddCharm(CharmDescription charmDesc, bool playSound = true)
	{
		// Adds past the limit are ignored without notice, including spaces.
		if(charmCount < maxCharmsDisplayed)
		{
			// Instantiate the charm prefab and parent it under our display grid
			GameObject charm = Instantiate(charmPrefab);
			CharmWidget charmWidget = charm.GetComponent<CharmWidget>();
			charm.transform.SetParent(displayGrid.transform, false);
			
			if (charmDesc != null)
            {
                // Set the charm description on the widget and add that description to the list for caching
                charmWidget.SetCharm(charmDesc);
                displayedCharmDescriptions.Add(charmDesc);

            }
			else
            {
                // If we are processing a space, set the widget as a space and add the charm desc as an empty cell
                charmWidget.SetCharm(" ");
                // The null entry keeps index alignment with displayedCharms; OnCloseClick turns it
                // back into " ".
                displayedCharmDescriptions.Add(null);
            }

			// Add the instantiated charm widget to the list of displayed charms
			displayedCharms.Add(charm);
			charmCount++;

			// Play selected sound
			if(gameObject.activeInHierarchy && playSound)
            {
				charmWidget.PlaySoundEvent(CharmSelectedAudioEvent);
				charmWidget.SetCharmAudioAux(2810845966u);
				charmWidget.SendCharmToAudioAux(true);
			}
		}
	}
}
