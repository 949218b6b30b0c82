using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One part of a constellation. Its stars are built at the placeholders, in fill order (the last one
/// big), and fill one at a time; the connections between them show once the sub is complete. A
/// hidden sub is inactive.
/// </summary>
public class SubConstellationController : MonoBehaviour
{
    [SerializeField]
    private List<Transform> starPlaceholders;

    private readonly List<Image> stars = new List<Image>();
    private readonly List<GameObject> connections = new List<GameObject>();

    public int awardedCount;
    public bool isComplete;

    public List<Image> Stars
    {
        get { return stars; }
    }

    public void InstantiateSubConstellation(GameObject bigStarPrefab, GameObject littleStarPrefab, GameObject starConnectionPrefab, Action onComplete)
    {
        for (int i = 0; i < starPlaceholders.Count; i++)
        {
            GameObject star = Instantiate(i == starPlaceholders.Count - 1 ? bigStarPrefab : littleStarPrefab);
            star.transform.SetParent(starPlaceholders[i], false);
            stars.Add(star.GetComponent<Image>());

            if (i > 0)
            {
                GameObject connection = Instantiate(starConnectionPrefab);
                connection.transform.SetParent(transform, false);
                connection.transform.localPosition = (starPlaceholders[i - 1].localPosition + starPlaceholders[i].localPosition) * 0.5f;
                connection.SetActive(false);
                connections.Add(connection);
            }
        }

        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// -1 hides the sub; otherwise the first awarded stars show filled.
    /// </summary>
    public void SetInitialAwarded(int awarded)
    {
        gameObject.SetActive(awarded >= 0);
        ShowAwarded(Math.Max(awarded, 0));
    }

    public void FillNextStar(float fillTime, Action onFilled)
    {
        StartCoroutine(FillStar(fillTime, onFilled));
    }

    private IEnumerator FillStar(float fillTime, Action onFilled)
    {
        yield return new WaitForSeconds(fillTime);
        ShowAwarded(awardedCount + 1);
        if (onFilled != null)
        {
            onFilled();
        }
    }

    public void SetToCompleted()
    {
        ShowAwarded(stars.Count);
    }

    public void ActivateSubConsteallation()
    {
        gameObject.SetActive(true);
        ShowAwarded(0);
    }

    /// <summary>
    /// The number of star placeholders; the prefab need not be built.
    /// </summary>
    public int CalculateStarCount()
    {
        return starPlaceholders.Count;
    }

    private void ShowAwarded(int awarded)
    {
        awardedCount = awarded;
        isComplete = awarded >= stars.Count;
        for (int i = 0; i < stars.Count; i++)
        {
            stars[i].fillAmount = i < awarded ? 1f : 0f;
        }
        foreach (GameObject connection in connections)
        {
            connection.SetActive(isComplete);
        }
    }
}
