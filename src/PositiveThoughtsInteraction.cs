#region Using Declarations
using Bejeweled;
using Bejeweled.View;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
#endregion

/// <summary>
/// An encouragement popup driven by taps. ChangeState first releases the character and message,
/// then closes and destroys the popup.
/// </summary>
public class PositiveThoughtsInteraction : MonoBehaviour {

	public GameObject CatRig = null;
	public GameObject CrowRig = null;
	public GameObject Content = null;
	public GameObject Message = null;

	public Text GreetingObject = null;
	public Text MessageObject = null;
	public Text SalutationObject = null;
	public Text TapToOpen = null;
	public Text TapToContinue = null;

	public string[] GreetingsCat;
	public string[] MessageCat;
	public string SalutationCat = null;
	
	public string[] GreetingsCrow;
	public string[] MessageCrow;
	public string SalutationCrow = null;

	private GameObject CharacterCurrent = null;
	private Animator[] CharacterAnimators;
	private Animator ContentAnimator;
	private Animator MessageAnimator;
	private string CharacterMessageTrigger = null;
	private int RandomGreeting;
	private int RandomMessage;

	private bool IsCat;
    
    //Custom delegate type that will take in actions that return void and has no input parameters
	private delegate void StateDelegate();
	private StateDelegate CurrentState;

	// Use this for initialization
	void Start () {
		// A value of -1 stays when the chosen list is empty, and the localization key then ends in
		// "-1".
		RandomGreeting = -1;
		RandomMessage = -1;
		Randomizer();
		
        //Set up the localized text properly at the start of the dialog
        TapToOpen.text = App.Localizer.GetLocalizedString("PositiveThoughtsTapToOpen");
		TapToContinue.text = App.Localizer.GetLocalizedString("PositiveThoughtsTapToContinue");
		SalutationCat = App.Localizer.GetLocalizedString("PositiveThoughtsSalutationCat");
		SalutationCrow = App.Localizer.GetLocalizedString("PositiveThoughtsSalutationCrow");

        //Disable the board if we are in a level
        if (ViewBoard.InstanceOrNull != null) {
            // Board input is turned off while the popup is open; OnDestroy turns it back on.
            ViewBoard.Instance.DisableControl();
        }
        
	}

	void OnDestroy() {
		if (ViewBoard.InstanceOrNull != null) {
			ViewBoard.Instance.EnableControl();
		}
	}

	void Randomizer() {

		//Select the random character, must be ran not in editor
		IsCat = UnityEngine.Random.value < 0.5f;
		ContentAnimator = Content.GetComponent<Animator>();

		//If statement for true or false
		if (IsCat == true)
		{
			CharacterCurrent = CatRig;
			CharacterMessageTrigger = "cat";

            if (GreetingsCat.Length > 0) { 
				// Range with int arguments excludes the maximum, so the result is a valid index,
				// for example 0 to 2 for three entries.
				RandomGreeting = UnityEngine.Random.Range (0, GreetingsCat.Length);
			}
			if (MessageCat.Length > 0) { 
				RandomMessage = UnityEngine.Random.Range (0, MessageCat.Length);
			}

		}
			else
		{
			CharacterCurrent = CrowRig;
			CharacterMessageTrigger = "crow";
			if (GreetingsCrow.Length > 0) { 
				RandomGreeting = UnityEngine.Random.Range (0, GreetingsCrow.Length);
			}
			if (MessageCrow.Length > 0) { 
				RandomMessage = UnityEngine.Random.Range (0, MessageCrow.Length);
			}
		}



		//Set the character to visible AFTER its parent has been set
		CharacterCurrent.SetActive (true);

		//Set the animator for the next method call
		CharacterAnimators = CharacterCurrent.GetComponentsInChildren<Animator> (); 

		//Set the animator for the next method call
		MessageAnimator = Message.GetComponent<Animator> ();

		CurrentState = ReleaseState;
	}

	void CycleMessagesForCheat(){
		//Select the random character, must be ran not in editor
		ContentAnimator = Content.GetComponent<Animator>();

		// The cheat path steps through characters and indices in order instead of picking at
		// random.
		PositiveThinkingCheatUtil.Instance.CheckToSwitchCharacters(MessageCat.Length, GreetingsCat.Length, MessageCrow.Length, GreetingsCrow.Length);

		IsCat = PositiveThinkingCheatUtil.Instance.GetIsCat ();
		RandomGreeting = PositiveThinkingCheatUtil.Instance.GetNextGreetingIndex();
		RandomMessage = PositiveThinkingCheatUtil.Instance.GetNextMessageIndex();

		//If statement for true or false
		if (IsCat == true)
		{
			CharacterCurrent = CatRig;
			CharacterMessageTrigger = "cat";
		}
		else
		{
			CharacterCurrent = CrowRig;
			CharacterMessageTrigger = "crow";
		}

		//Set the character to visible AFTER its parent has been set
		CharacterCurrent.SetActive (true);
		//Set the animator for the next method call
		CharacterAnimators = CharacterCurrent.GetComponentsInChildren<Animator> (); 
		//Set the animator for the next method call
		MessageAnimator = Message.GetComponent<Animator> ();
		CurrentState = ReleaseState;
		
		
	}

	public void ChangeState() {
		// Calling this before Start has set CurrentState would throw on the null delegate.
		CurrentState();
		
	}

	public void ReleaseState () {
		//Rig
		foreach (Animator animator in CharacterAnimators) {
			animator.SetTrigger ("release");
		}

		//Message
		Message.SetActive(true);
		MessageAnimator.SetBool(CharacterMessageTrigger, true);

		//Localised text for the message;
		string stringGreeting;
		string stringMessage;
		if (IsCat == true) {
			stringGreeting = "PositiveThoughtsGreetingsCat";
			// The key is the prefix followed by the index, for example
			// PositiveThoughtsGreetingsCat2.
			stringGreeting += RandomGreeting.ToString();
			stringMessage = "PositiveThoughtsMessageCat";
			stringMessage += RandomMessage.ToString();
			GreetingObject.text = GetStringFromKey (stringGreeting);
			MessageObject.text = GetStringFromKey (stringMessage);
			SalutationObject.text = GetStringFromKey ("PositiveThoughtsSalutationCat");
		} else {
			stringGreeting = "PositiveThoughtsGreetingsCrow";
			stringGreeting += RandomGreeting.ToString();
			stringMessage = "PositiveThoughtsMessageCrow";
			stringMessage += RandomMessage.ToString();
			GreetingObject.text = GetStringFromKey (stringGreeting);
			MessageObject.text = GetStringFromKey (stringMessage);
			SalutationObject.text = GetStringFromKey ("PositiveThoughtsSalutationCrow");
		}

		//Set next state to close the message
		CurrentState = CloseMessage;
	}

	public void CloseMessage () {
		MessageAnimator.SetTrigger ("close");
		Outro ();
	}

	//Play exit
	public void Outro () {
		//Cloud
		ContentAnimator.SetTrigger("cloudexit");
        StartCoroutine("DestroyCoroutine");
	}

    private IEnumerator DestroyCoroutine() {
        // Waits 1.5 seconds so the cloud exit animation can play before the object is destroyed.
        yield return new WaitForSeconds(1.5f);
        Destroy(gameObject);
    }

    string GetStringFromKey(string key) {
        return App.Localizer.GetLocalizedString(key);
    }
}
