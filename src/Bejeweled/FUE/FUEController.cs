using UnityEngine;

namespace Bejeweled.FUE
{
    /// <summary>
    /// Shows each first-use step once: a step counts as shown once its highlight has been
    /// turned on, and that is kept in PlayerPrefs.
    /// </summary>
    public class FUEController : IFUEController
    {
        private const string ShownPrefix = "FUE.Shown.";

        /// <summary>The owner is not used; callers pass null.</summary>
        public FUEController(object owner)
        {
        }

        public bool ShouldShowButtonFUE(FUETrigger[] triggers)
        {
            return FirstUnshown(triggers) != null;
        }

        public void ShowButtonFUE(FUETrigger[] triggers)
        {
            FUETrigger trigger = FirstUnshown(triggers);
            if (trigger == null)
            {
                return;
            }
            if (trigger.highlight != null)
            {
                trigger.highlight.SetActive(true);
            }
            PlayerPrefs.SetInt(ShownPrefix + trigger.step, 1);
        }

        private static FUETrigger FirstUnshown(FUETrigger[] triggers)
        {
            if (triggers == null)
            {
                return null;
            }
            foreach (FUETrigger trigger in triggers)
            {
                if (PlayerPrefs.GetInt(ShownPrefix + trigger.step, 0) == 0)
                {
                    return trigger;
                }
            }
            return null;
        }
    }
}
