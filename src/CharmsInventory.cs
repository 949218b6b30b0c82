using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Bejeweled;

/// <summary>
/// A charm collection page of the charms hub: every charm, in category order, with the ones the
/// player has not unlocked shown as locked. The locks are renewed whenever the page is shown again.
/// </summary>
public class CharmsInventory : MonoBehaviour
{
    [SerializeField]
    private CharmsInventoryContainer container;
    [SerializeField]
    private GameObject charmPrefab;
    [SerializeField]
    private int maxCharmsCreatedPerFrame;

    private readonly List<CharmWidget> charmWidgets = new List<CharmWidget>();

    /// <summary>
    /// Creates the charm widgets over several frames; done when every widget exists.
    /// </summary>
    public IEnumerator Initialize()
    {
        List<CharmDescription> charms = CharmList.instance.AllItems;
        for (int i = 0; i < charms.Count; i++)
        {
            charmWidgets.Add(CharmWidget.CreateCharmWidget(charmPrefab, charms[i], container.transform));
            if ((i + 1) % maxCharmsCreatedPerFrame == 0)
            {
                yield return null;
            }
        }
        UpdateLocks();
        container.OnContainerEnabled += UpdateLocks;
    }

    private void OnDestroy()
    {
        container.OnContainerEnabled -= UpdateLocks;
    }

    private void UpdateLocks()
    {
        IPlayerInventory inventory = App.LocalPlayer.Profile.GetInventory();
        List<CharmDescription> charms = CharmList.instance.AllItems;
        for (int i = 0; i < charmWidgets.Count; i++)
        {
            charmWidgets[i].ShowAsLocked(!inventory.IsUnlocked(charms[i]));
        }
    }
}
