using UnityEngine;
using LanroNix.Audio;

using Bejeweled;

/// <summary>
/// Title screen start button: starts the title sequence on Awake and, once it has finished, enters
/// the game.
/// </summary>
public class UIButtonEnterGame : MonoBehaviour
{
    private void Awake()
    {
        Hud hud = Hud.Instance;

        if (hud != null)
        {
            hud.DoTitleScreenSequence();
        }
        else
        {
            // Hud is not in scene?
        }
    }

    public void OnClick()
    {
        // only allow user to click on "Touch to Start" if Hud has finished its sliding animation
        if(!Hud.Instance.FinishedLoadingTitleScreenSequence)
        {
            return;
        }

        Bejeweled.impl.BejApp app = App.Instance as Bejeweled.impl.BejApp;
        if (app != null)
        {
            // Start listening for back button events
            app.gameObject.GetComponent<Bejeweled.Meta.BackButton>().enabled = true;
        }

        // If this is the first time playing, let the level select state know to open to level 0
        Bejeweled.Persistence.LevelProgress levelProgress = app.LocalPlayer.Profile.GetLevelProgress();
        // A player who has never won level 0 is sent straight into the first campaign level
        // instead of the map.
        if (!levelProgress.HasWonLevel(0))
        {
            Hud.Instance.ShowedPregameDialog();
            var level = app.LocalPlayer.Metagame.MainCampaign.AllLevelDescriptions[0];
            App.SceneNavigator.GoToLevel(level, true);
        }
        else
        {
            // Otherwise just go to the map
            App.SceneNavigator.GoToMap();
        }
    }
}
