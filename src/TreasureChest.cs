using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A shown chest: the art of its color and rarity. Opening plays its open animation, then reports
/// through the callback given at Initialize.
/// </summary>
public class TreasureChest : MonoBehaviour
{
    private const string OpenState = "Open";

    [SerializeField] private Image chestImage;
    [SerializeField] private Animator animator;

    private Action onOpened;

    public void Initialize(TreasureChestSpawner.TreasureChestInstance instance, Transform parent, Action onOpened)
    {
        this.onOpened = onOpened;
        transform.SetParent(parent, false);
        chestImage.sprite = instance.chestDescription.raritySprites[instance.rarity];
    }

    /// <summary>
    /// A routine that plays the opening and ends when it is over.
    /// </summary>
    public IEnumerator Open()
    {
        animator.Play(OpenState);
        yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length);
        if (onOpened != null)
        {
            onOpened();
        }
    }
}
