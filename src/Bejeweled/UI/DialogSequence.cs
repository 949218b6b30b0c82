using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Bejeweled.Ui
{
    /// <summary>
    /// A first-use tutorial: its dialogs are shown one at a time, each once the one before it has
    /// closed.
    /// </summary>
    public class DialogSequence : ScriptableObject
    {
        private const string CompleteKeyPrefix = "DialogSequenceComplete_";

        public List<GameObject> Dialogs;

        /// <summary>
        /// Whether the sequence has once been shown to its end (kept across sessions).
        /// </summary>
        public bool IsComplete()
        {
            return PlayerPrefs.GetInt(CompleteKeyPrefix + name, 0) == 1;
        }

        public void Begin(string context)
        {
            DialogManager.Instance.StartCoroutine(ShowDialogs());
        }

        private IEnumerator ShowDialogs()
        {
            foreach (GameObject prefab in Dialogs)
            {
                GameObject dialog = DialogManager.Instance.ShowDialog(prefab);
                while (dialog != null)
                {
                    yield return null;
                }
            }
            PlayerPrefs.SetInt(CompleteKeyPrefix + name, 1);
            PlayerPrefs.Save();
        }
    }
}
