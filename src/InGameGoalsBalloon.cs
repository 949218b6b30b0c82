/*
 * Fills the goals label once, at Start, with the localized goals and limits text of the board's
 * current level; with no level it stays unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameGoalsBalloon : MonoBehaviour {

	public Text GoalsLabel;

	public float MaxSat = 0.45f;

	void Start() {
		var level = Bejeweled.View.ViewBoard.Instance.TheLevelDescription;

		if(level != null) {
			Bejeweled.App.Instance.Localizer.UpdateTextWithString(GoalsLabel, level.GenerateGoalsAndLimitsString());
		}
	}

}
