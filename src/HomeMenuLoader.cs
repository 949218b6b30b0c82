/*
 * Reactivates the referenced home menu object when EnableHomeMenu is called.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HomeMenuLoader : MonoBehaviour {

	[SerializeField] HomeMenu homeMenu;

	public void EnableHomeMenu() {
		homeMenu.gameObject.SetActive (true);
	}

}
