/*
 * Drives the on-screen view of one constellation and its sub constellations. Initialize builds
 * every sub constellation one after another through callbacks, then sets each one's awarded stars
 * from the saved index and count. ShowNewStarsPopulating fills pending stars into the current sub
 * constellation one at a time, splitting a fixed total time evenly, and _currentFillData blocks a
 * second fill while one runs. Completion coroutines mark a sub constellation done and unlock the
 * next, or play the whole-constellation effect before raising ConstellationComplete.
 * CalculateSubConstellationStarCountsFromPrefab supplies the counts that
 * ConstellationDescription.CacheStarCounts stores.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Bejeweled;
using Bejeweled.Content.Proto.Constellations;
using Bejeweled.Events;
using UnityEngine;

/// <summary>
/// Unity adds a MaskController and a CanvasGroup to the object if they are missing when this
/// component is added.
/// </summary>
[RequireComponent(typeof(MaskController), typeof (CanvasGroup))]
public class ConstellationController : MonoBehaviour
{
    [SerializeField]
    private List<SubConstellationController> subConstellationControllers;
    public List<SubConstellationController> SubConstellationControllers
    {
        get { return subConstellationControllers; }
    }

    [SerializeField]
    private GameObject completeBackground;

    [SerializeField]
    private GameObject constellationCompleteEffect;

    /// <summary>
    /// Raised once each time FillNextStar starts a star, right after that star's fill is requested.
    /// </summary>
    public Action StarCountChanged;

    #region Unity Values

    [SerializeField] private GameObject _starConnectionPrefab;
    [SerializeField] private GameObject _bigStarPlaceholderPrefab;
    public GameObject BigStarPlaceholderPrefab { get { return _bigStarPlaceholderPrefab; }}

    [SerializeField] private GameObject _bigStarPrefab;
    [SerializeField] private GameObject _littleStarPrefab;
    public GameObject LittleStarPrefab { get { return _littleStarPrefab; } }

    [SerializeField]
    [Tooltip("The delay time before the stars start to fill.")]
    private float initialTimeDelay = 0.5f;

    /// <summary>
    /// Split evenly across however many stars are pending: 2.0 seconds over 4 stars gives 0.5
    /// seconds per star, and a single star takes the full 2.0 seconds.
    /// </summary>
    [SerializeField]
    [Tooltip("The total time that it will take to fill any amount of new stars.")]
    private float _totalStarFillTime = 2.0f;

    public float constellationCompleteDelay = 1f;
    public float constellationCompleteEffectWaitTime = 2f;
    public float holdOnCompletedBackgroundTime = 1f;

    #endregion Unity Values

    private ConstellationDescription _constellationDescription;
    /// <summary>
    /// Index of the sub constellation that fills and that CurrentStarCount and CurrentStarTotal
    /// read; it must stay within subConstellationControllers.
    /// </summary>
    private int _subConstellationIndex;

    /// <summary>
    /// Non-null only while a fill is running; EndStarFillAnimation clears it.
    /// </summary>
    private CurrentFillData _currentFillData;
    private class CurrentFillData
    {
        public readonly Action onStarFillComplete;
        public int starsLeftToFill;
        private List<float> fillTimes;

        public CurrentFillData(int starsToFill, Action onComplete, float fillTime)
        {
            starsLeftToFill = starsToFill;
            onStarFillComplete = onComplete;

            CalculateFillSteps(fillTime);
        }

        /// <summary>
        /// Read after starsLeftToFill has been decremented, so for 3 stars the indexes used are 2,
        /// 1 and 0; reading before the decrement would run past the list.
        /// </summary>
        public float FillTime()
        {
            return fillTimes[starsLeftToFill];
        }

        /// <summary>
        /// Builds one equal step per star, fillTime divided by the star count; with zero stars the
        /// list stays empty, which StartStarFillAnimation avoids by handling zero itself.
        /// </summary>
        private void CalculateFillSteps(float fillTime)
        {
            fillTimes = new List<float>();
            for (int i = 0; i < starsLeftToFill; ++i)
            {
                fillTimes.Add(fillTime / starsLeftToFill);
            }
        }
    }


    // Initializes all of the Sub Constellations to a state resembling the content description and their current state.
    public void Initialize(ConstellationDescription constellationDescription, bool showBackground, int subConstellationIndex, int subConstellationStarCount,
        Action onComplete = null)
    {
        _constellationDescription = constellationDescription;
        _subConstellationIndex = subConstellationIndex;
        
        InstatiateSubConstellations(() =>
        {
            for (int i = 0; i < subConstellationControllers.Count; i++)
            {
                var subConstellationController = subConstellationControllers[i];

                if (i < subConstellationIndex)
                {
                    // All sub constellations before this one are marked as complete.
                    subConstellationController.SetInitialAwarded(subConstellationController.Stars.Count);
                }
                else if (i == subConstellationIndex)
                {
                    // This is the current sub constellation set the awards appropriately.
                    subConstellationController.SetInitialAwarded(subConstellationStarCount);
                }
                else
                {
                    // This is the next sub constellation. Hide the stars.
                    subConstellationController.SetInitialAwarded(-1);
                }
            }

            // Turns the completed background on at once, with no hold, when the caller asks for
            // it.
            if (showBackground)
            {
                ActivateCompletedBackground();
            }

            if (onComplete != null)
            {
                onComplete();
            }
        });
    }

    public void PrintSerializedData()
    {
        if (subConstellationControllers == null)
            return;

    }

    private void InstatiateSubConstellations(Action onComplete)
    {
        // Starts a chain at index 0. Each sub constellation finishes instantiating before the next
        // begins, and onComplete runs once at the end, or immediately when there are no sub
        // constellations.
        InstatiateSubConstellation(0, onComplete);
    }

    private void InstatiateSubConstellation(int subConstellation, Action onComplete)
    {
        if (subConstellationControllers.Count > subConstellation)
        {
            // Recurses from the sub controller's callback, so if that callback never fires, the
            // remaining sub constellations and onComplete never run.
            subConstellationControllers[subConstellation].InstantiateSubConstellation(_bigStarPrefab, _littleStarPrefab, _starConnectionPrefab, () =>
            {
                InstatiateSubConstellation(subConstellation + 1, onComplete);
            });
        }
        else
        {
            if(onComplete != null)
                onComplete();
        }
    }

    // These are all for populating stars from a level failure.
    public void ShowNewStarsPopulating(int subConstellationIndex, int starsPending, Action constellationPopulatedAction)
    {
        // Replaces the current index before filling, so the stars go into the given sub
        // constellation.
        _subConstellationIndex = subConstellationIndex;
        StartStarFillAnimation(starsPending, constellationPopulatedAction);
    }

    public void ShowCompleteSubConstellation(Action constellationCompleteAction)
    {
        StartCoroutine(ShowCompleteSubConstellationCoroutine(constellationCompleteAction));
    }

    public void ShowCompleteConstellation(Action constellationCompleteAction)
    {
        StartCoroutine(ShowCompleteConstellationCoroutine(constellationCompleteAction));
    }

    /// <summary>
    /// Entry i of the result belongs to subConstellationControllers[i], the same order
    /// GetSubConstellationStarCount uses.
    /// </summary>
    public List<int> CalculateSubConstellationStarCountsFromPrefab()
    {
        List<int> starCounts = new List<int>();

        for (int i = 0; i < subConstellationControllers.Count; ++i)
        {
            SubConstellationController subConstellationController = subConstellationControllers[i];
            starCounts.Add(subConstellationController.CalculateStarCount());
        }

        return starCounts;
    }

    private void StartStarFillAnimation(int pendingStarCount, Action onComplete)
    {
        if(pendingStarCount > 0)
        {
            // A fill already running wins: this call returns without starting anything and never
            // calls its onComplete.
            if (_currentFillData != null)
            {
                return;
            }
            _currentFillData = new CurrentFillData(pendingStarCount, onComplete, _totalStarFillTime);
            StartCoroutine(PauseBeforeFill());
        }
        else if(onComplete != null)
        {
            // Zero or negative counts skip the animation and call onComplete straight away.
            onComplete();
        }

    }

    IEnumerator PauseBeforeFill()
    {
        yield return new WaitForSeconds(initialTimeDelay);
        FillNextStar();
    }

    private void FillNextStar()
    {
        // Each star's completion calls back into this method, so stars fill in sequence. The chain
        // ends when the stars run out or the sub constellation becomes complete; in the second
        // case the stars still left are dropped with the fill data.
        if (_currentFillData != null && !subConstellationControllers[_subConstellationIndex].isComplete && _currentFillData.starsLeftToFill > 0)
        {
            _currentFillData.starsLeftToFill--;
            subConstellationControllers[_subConstellationIndex].FillNextStar(_currentFillData.FillTime(), FillNextStar);

            if (StarCountChanged != null)
                StarCountChanged();
        }
        else
        {
            EndStarFillAnimation();
        }
    }

    private void EndStarFillAnimation()
    {
        // The event is sent only when the app is initialized and has an EventManager, but the
        // callback below runs either way.
        if (App.Instance.IsInitialized && App.Instance.EventManager != null)
        {
            App.Instance.EventManager.SendEvent(new ConstellationDoneFilling
            {
                ConstellationDesc = _constellationDescription
            });

        }

        if (_currentFillData != null && _currentFillData.onStarFillComplete != null)
        {
            // Runs while _currentFillData is still set, so StartStarFillAnimation ignores any new
            // fill started from inside this callback.
            _currentFillData.onStarFillComplete();
        }

        _currentFillData = null;
    }

    public int CurrentStarCount
    {
        get
        {
            if (subConstellationControllers[_subConstellationIndex] != null)
            {
                return subConstellationControllers[_subConstellationIndex].awardedCount;
            }
            return 0;
        }
    }

    public int CurrentStarTotal
    {
        get { return subConstellationControllers[_subConstellationIndex].Stars.Count; }
    }

    #region Complete Anim

    IEnumerator ShowCompleteSubConstellationCoroutine(Action constellationCompleteAction)
    {
        yield return new WaitForSeconds(1f);

        subConstellationControllers[_subConstellationIndex].SetToCompleted();

        if (constellationCompleteAction != null)
        {
            constellationCompleteAction();
        }

        // unlock the next for after the unlck abust has playe
        if (_subConstellationIndex+1 < subConstellationControllers.Count)
        {
            subConstellationControllers[_subConstellationIndex+1].ActivateSubConsteallation();
        }
    }

    IEnumerator ShowCompleteConstellationCoroutine(Action constellationCompleteAction)
    {
        // Without an effect prefab, both of its delays are skipped too.
        if(constellationCompleteEffect != null)
        {
            yield return new WaitForSeconds(constellationCompleteDelay);
            GameObject go = Instantiate<GameObject>(constellationCompleteEffect);
            go.transform.SetParent(transform, false);
            yield return new WaitForSeconds(constellationCompleteEffectWaitTime);
        }
 
        // Waits only when this call switched the background on; if Initialize already showed it,
        // there is no hold.
        if (ActivateCompletedBackground())
        {
            yield return new WaitForSeconds(holdOnCompletedBackgroundTime);
        }

        if (App.Instance.IsInitialized)
        {
            App.Instance.EventManager.SendEvent(new ConstellationComplete
            {
                ConstellationDesc = _constellationDescription
            });
        }

        if (constellationCompleteAction != null)
        {
            constellationCompleteAction();
        }
    }

    /// <summary>
    /// True only on the change from inactive to active, which ShowCompleteConstellationCoroutine
    /// uses to decide whether to wait.
    /// </summary>
    private bool ActivateCompletedBackground()
    {
        if (completeBackground != null && !completeBackground.activeSelf)
        {
            completeBackground.SetActive(true);
            return true;
        }

        return false;
    }

    #endregion Complete Anim

}
