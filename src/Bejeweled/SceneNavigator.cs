using System;
using System.Collections;
using System.Collections.Generic;
using Bejeweled.Content;
using Bejeweled.Events;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Bejeweled
{
    /// <summary>
    /// Moves between the map scene and the level scene, keeping the level being played.
    /// </summary>
    public class SceneNavigator : MonoBehaviour
    {
        public const string MapScene = "Map";
        public const string LevelScene = "Level";

        private string loadedScene;
        private List<int> enteredLimits;

        public event Action OnLevelLoadFailed;

        /// <summary>The level being played; null on the map.</summary>
        public LevelDescription CurrentLevel { get; private set; }

        void OnEnable()
        {
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        void OnDisable()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }

        public void GoToMap()
        {
            LeaveLevel();
            SceneManager.LoadScene(MapScene);
        }

        /// <summary>
        /// Loads the level scene on the next frame and then sends LevelLoaded; if another scene
        /// loaded instead, CurrentLevel is cleared and OnLevelLoadFailed is raised.
        /// </summary>
        public void GoToLevel(LevelDescription level, bool fromTitleScreen = false)
        {
            LeaveLevel();
            CurrentLevel = level;
            enteredLimits = level.Limits?.ConvertAll(item => item.Limit.Value);
            loadedScene = null;
            SceneManager.LoadScene(LevelScene);
            StartCoroutine(WaitForLevel(level));
        }

        private IEnumerator WaitForLevel(LevelDescription level)
        {
            yield return null;
            if (CurrentLevel != level)
            {
                yield break;
            }
            if (loadedScene == LevelScene)
            {
                App.Instance.EventManager.SendEvent(new LevelLoaded());
            }
            else
            {
                CurrentLevel = null;
                if (OnLevelLoadFailed != null)
                {
                    OnLevelLoadFailed();
                }
            }
        }

        private void LeaveLevel()
        {
            if (CurrentLevel != null)
            {
                // Moves bought during a play are for that play: the level gets back the limits it was entered with.
                for (int i = 0; enteredLimits != null && i < enteredLimits.Count; i++)
                {
                    CurrentLevel.Limits[i].Limit.Value = enteredLimits[i];
                }
                CurrentLevel = null;
                App.Instance.EventManager.SendEvent(new LevelUnloaded());
            }
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            loadedScene = scene.name;
        }
    }
}
