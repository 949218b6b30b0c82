/*
 * Shows either the unlocked or the locked button object, based on every
 * LiveHubNavButtonLockChecker on the same GameObject. Start gathers the checkers and makes the
 * first update, and each later enable repeats it.
 */
using UnityEngine;
using Bejeweled;
using Bejeweled.Platform;

public class LiveHubNavButtonLocker : MonoBehaviour
 {
	#region Properties

	[SerializeField]
	private GameObject unlockedButton;

	[SerializeField]
	private GameObject lockedButton;

	#endregion

	#region Properties (Private)

	private LiveHubNavButtonLockChecker[] lockCheckers;

	#endregion

	#region MonoBehaviour Methods

	private void Start()
	{
		this.lockCheckers = this.gameObject.GetComponents<LiveHubNavButtonLockChecker> ();
		this.UpdateLockedState ();
	}

	/// <summary>
	/// The first enable comes before Start, which makes the first update.
	/// </summary>
	private void OnEnable()
	{
		if (this.lockCheckers != null)
		{
			this.UpdateLockedState ();
		}
	}

	#endregion

	#region Methods (Private)

	private void UpdateLockedState()
	{
		// One locked checker is enough to show the locked object. With no checkers the unlocked
		// object is shown.
		bool allUnlocked = true;

		for (int i = 0; i < this.lockCheckers.Length; i++) 
		{
			LiveHubNavButtonLockChecker checker = lockCheckers [i];

			if (checker.IsLocked ()) 
			{
				allUnlocked = false;
				break;
			}
		}
		
		// The two objects are always set to opposite states, so exactly one of them is active.
		this.unlockedButton.SetActive (allUnlocked);
		this.lockedButton.SetActive (!allUnlocked);
	}

	#endregion

}
