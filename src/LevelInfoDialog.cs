/*
 * Runs the level info dialog. Create shows it through DialogManager and sets the level and its
 * number label. Unity calls Start later, before the first frame update, so Start already sees that
 * level and builds the title, stars, one cell per goal, a leading time-limit cell and the
 * description. Confirming a different level shows a random loading tip and the loading indicator
 * and asks the navigator to load it. The LevelLoaded event then destroys the dialog, while a load
 * failure only hides the indicator.
 */
using UnityEngine;
using UnityEngine.UI;
using Bejeweled;
using Bejeweled.Content;
using Bejeweled.View;
using Events = Bejeweled.Events;

/// <summary>
/// Level Info dialog is shown for a selected level, to start it or go back
/// </summary>
public class LevelInfoDialog : MonoBehaviour {
	
	public Text TitleText;
	public Text NumberText;
	public Text DescriptionText;
	public GridLayoutGroup AllGoalsGrid;
	public GameObject GoalsCellPrefab;
	public GameObject LoadingIndicator;
	public Text LoadingTipText;

	//Content parameters
	LevelDescription Level;

	void Start()
	{
		// Both subscriptions are removed in OnDestroy so neither source calls back into a
		// destroyed dialog.
		App.Instance.EventManager.RegisterListenerForEvent<Events.LevelLoaded>(HandleOnLevelLoaded);
		App.SceneNavigator.OnLevelLoadFailed += OnLevelLoadFailed;
		if(Level != null)
		{
			App.Instance.Localizer.UpdateTextWithString(TitleText, Level.Title());
			DialogStars dialogStars = GetComponent<DialogStars>();
			dialogStars.InitializeToMaxEarnedForLevel(Level);
			
			if(Level.Goals != null)
			{
				foreach(var goal in Level.Goals)
				{
					var go = Object.Instantiate(GoalsCellPrefab);
					if(go != null)
					{
						go.transform.SetParent(AllGoalsGrid.transform, false);
						var cell = go.GetComponent<LimitCell>();
						if(cell != null)
						{
							cell.SetGoalItem(goal);
						}
					}
				}
			}
			if(Level.Limits != null)
			{
				foreach(LimitItem item in Level.Limits)
				{
					// Only the first LEVELTIME limit gets a cell, moved to the front of the grid;
					// other limit types get no cell here.
					if(item.Limit.Variable == LimitTypes.LEVELTIME)
					{
						var go = Object.Instantiate(GoalsCellPrefab);
						if(go != null)
						{
							go.transform.SetParent(AllGoalsGrid.transform, false);
							go.transform.SetAsFirstSibling();
							var cell = go.GetComponent<LimitCell>();
							if(cell != null)
							{
								cell.SetLimitItem(item);
							}
						}
						break;
					}
				}
			}
			App.Instance.Localizer.UpdateTextWithString(DescriptionText, Level.GenerateGoalsAndLimitsString());
		}
	}

	void OnDestroy()
	{
		App.SceneNavigator.OnLevelLoadFailed -= OnLevelLoadFailed;
		App.Instance.EventManager.UnregisterListenerForEvent<Events.LevelLoaded>(HandleOnLevelLoaded);
	}
	
	public void HandleOkayClickCallback()
	{
		if(App.SceneNavigator.CurrentLevel != Level) 
		{
			MetagameDescription metaDesc = App.LocalPlayer.Metagame.Description();
			string[] tempTips = metaDesc.LoadingMessages;
			// Random.Range with ints excludes the upper bound, so the index runs from 0 to Length
			// - 1.
			int tipIndex = Random.Range(0, tempTips.Length);
			App.Localizer.UpdateTextWithLocalizedString(LoadingTipText, metaDesc.GenerateLoadingMessageStringID(tipIndex));
			
			LoadingIndicator.SetActive(true);
			App.SceneNavigator.GoToLevel(Level);
		}
		else 
		{
			// Confirming the level already loaded just closes the dialog instead of loading it
			// again.
			Destroy(gameObject);
		}
	}

	public void HandleCancelClickCallback()
	{
		ViewBoard view = ViewBoard.InstanceOrNull;
		
		// When a board view exists, cancelling also leaves it for the map and closes all dialogs;
		// the dialog destroys itself either way.
		if(view != null)
		{
			App.SceneNavigator.GoToMap();
			DialogManager.Instance.CloseAllDialogs();
		}
		
		Destroy(gameObject);
	}

	void HandleOnLevelLoaded(Events.LevelLoaded eventData)
	{
		Destroy(gameObject);
	}

	void OnLevelLoadFailed()
	{
		LoadingIndicator.SetActive(false);
	}

	public static GameObject Create(GameObject template, LevelDescription level, string levelNickName)
	{
		var dialog = DialogManager.Instance.ShowDialog(template);
		if(dialog != null) 
		{
			var dialogController = dialog.GetComponent<LevelInfoDialog>();
			if(dialogController != null) 
			{
				dialogController.Level = level;
				App.Instance.Localizer.UpdateTextWithString(dialogController.NumberText, levelNickName);
			}
		}
		
		return dialog;
	}
} 
