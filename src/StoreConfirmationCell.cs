/*
 * Shows one item's icon and a count. Temporal items show their default duration multiplied by the
 * count as a time string; other items show the plain number.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Bejeweled;
using Bejeweled.Content;
using TMPro;

public class StoreConfirmationCell : MonoBehaviour
{
    [SerializeField]
    private Image _itemImage;
    [SerializeField]
    private TextMeshProUGUI _countText;

    public void Initialize(IIconItem iconItem, int count)
    {
        _itemImage.sprite = iconItem.GetIcon();

        if (iconItem is ITemporalItem)
        {
            TimeSpan duration = ((ITemporalItem)iconItem).DefaultInitialDuration().Multiply(count);
            _countText.text = App.Localizer.GetTimeString(duration, 2, false, true);
        }
        else
        {
            _countText.text = count.ToString();
        }
    }
}
