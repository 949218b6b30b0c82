using System.Collections;
using Bejeweled;
using TMPro;
using UnityEngine;

/// <summary>
/// The reward moment of an opened chest: it takes the chest over, opens it and then reveals the
/// charm won. Closing it removes the chest with it.
/// </summary>
public class CharmPrizeReward : Dialog
{
    [SerializeField] private Transform chestAnchor;
    [SerializeField] private GameObject reward;
    [SerializeField] private TextMeshProUGUI rewardName;

    public void Load(SurpriseLootDescription loot, TreasureChest chest)
    {
        chest.transform.SetParent(chestAnchor, false);
        reward.SetActive(false);
        App.Localizer.UpdateTextWithString(rewardName, loot.LootItem.Key());
        StartCoroutine(Reveal(chest));
    }

    private IEnumerator Reveal(TreasureChest chest)
    {
        yield return chest.Open();
        reward.SetActive(true);
    }
}
