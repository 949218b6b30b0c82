/*
 * Instantiates a background prefab chosen by the current level's index whenever the object is
 * enabled, and destroys it when disabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Bejeweled.Content;
using Bejeweled;

public class LevelBackgroundSelector : MonoBehaviour {

	[System.Serializable]
	public struct BackgroundSection {
		public GameObject prefab;
		public int minLevel;
		public int maxLevel;  // setting 0 will take all following levels
	}

	[SerializeField] List<BackgroundSection> backgrounds;

	GameObject currentBackground;

	public void OnEnable() {
		LoadBackground();
	}

	public void OnDisable() {
		Object.Destroy(currentBackground);
		currentBackground = null;
	}

	GameObject GetBackground() {
		// Stays 0 when there is no navigator or current level, so the section containing level 0
		// is used.
		int currentLevel = 0;
		// Falls back to the first section when no section's range contains the level; an empty
		// list makes every path throw on backgrounds[0].
		int pickedIdx = 0;
		if(App.SceneNavigator != null && App.SceneNavigator.CurrentLevel != null) {
			currentLevel = App.LocalPlayer.Metagame.IndexFromDescription(App.SceneNavigator.CurrentLevel);
		}

		if(currentLevel < 0) {
			return backgrounds[0].prefab;
		}

		// Every matching section overwrites pickedIdx, so the last match wins: with sections 0..10
		// and 5..unbounded, level 7 picks index 1 and level 3 picks index 0.
		for(int i = 0; i < backgrounds.Count; ++i) {
			int maxLevel = backgrounds[i].maxLevel > 0 ? backgrounds[i].maxLevel : int.MaxValue;

			if(currentLevel < backgrounds[i].minLevel || currentLevel > maxLevel) {
				continue;
			}
			else {
				pickedIdx = i;
			}
		}

		return backgrounds[pickedIdx].prefab;
	}

	public void LoadBackground() {
		GameObject bgPrefab = GetBackground();
		currentBackground = UIUtils.InstantiatePrefab(bgPrefab, transform);
	}
}
