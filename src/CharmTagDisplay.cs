/*
 * Shows a player's charm tag as a row of charm widgets and lets the player edit it through a
 * keyboard dialog. SetPlayerID stores whose tag to show and rebuilds the row; every
 * CharmTagUpdated event rebuilds it again from SocialTrackedData, destroying the previous widgets
 * first. When the keyboard closes, the typed charms are recorded and a PlayerUsedCharms event is
 * sent. The row itself is rebuilt only by UpdateTag, through SetPlayerID or the update event.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Bejeweled;
using Bejeweled.Events;
using Bejeweled.Resources.Sounds;
using LanroNix.Audio;

public class CharmTagDisplay : MonoBehaviour
{
    public LayoutGroup charmGrid;
    public GameObject charmPrefab;

    public GameObject keyboardPrefab;

    public GameObject editText;

    /// <summary>
    /// Widgets built by UpdateTag, kept so the next rebuild can destroy them; its count also feeds
    /// ShouldShowTags.
    /// </summary>
    List<GameObject> tagObjects = new List<GameObject>();

    string playerID;
    bool isLocalPlayer;

    private void Start()
    {
        App.Instance.EventManager.RegisterListenerForEvent<CharmTagUpdated>(OnCharmTagUpdated);
    }

    private void OnDestroy()
    {
        App.Instance.EventManager.UnregisterListenerForEvent<CharmTagUpdated>(OnCharmTagUpdated);
    }

    /// <summary>
    /// Until this is called, playerID is null, so UpdateTag and OnClick pass null to GetCharmTag.
    /// </summary>
    public void SetPlayerID(string id, bool isLocal)
    {
        playerID = id;
        isLocalPlayer = isLocal;

        UpdateTag();
    }

    public void OnClick()
    {
        // Opens the editor pre-filled with the current tag; OnKeyboardClosed receives the edited
        // list when the dialog closes.
        GameObject keyboardInstance = DialogManager.Instance.ShowDialog(keyboardPrefab, null);
        CharmKeyboard keyboard = keyboardInstance.GetComponent<CharmKeyboard>();
        keyboard.SetKeyboardClosedCallback(OnKeyboardClosed);
        keyboard.inputField.SetDisplayedCharms(SocialTrackedData.instance.GetCharmTag(playerID));
    }

    public bool ShouldShowTags()
    {
        // The local player always sees the area so an empty tag can still be edited; other
        // players' areas show only when widgets were built.
        return isLocalPlayer || tagObjects.Count > 0;
    }

    void OnCharmTagUpdated(CharmTagUpdated eventData)
    {
        UpdateTag();
    }

    void UpdateTag()
    {
        // Old widgets are destroyed before the rebuild so repeated updates do not stack duplicate
        // charms.
        if (tagObjects.Count > 0)
        {
            ClearTagObjects();
        }

        List<string> charmNames = SocialTrackedData.instance.GetCharmTag(playerID);
        // A null list and an empty list both count as no tag; an empty list shows editText, hides
        // the grid, and the loop below runs zero times.
        bool charmNamesIsEmpty = charmNames == null || charmNames.Count == 0;
        if (editText != null)
        {
            // Hide edit text if tag exists
            editText.SetActive(charmNamesIsEmpty);
        }
        // Show grid only if tag exists
        charmGrid.gameObject.SetActive(!charmNamesIsEmpty);

        if (charmNames == null)
        {
            // Nothing to add
            return;
        }

        int numCharms = charmNames.Count;
        for (int i = 0; i < numCharms; i++)
        {
            // Create and add Charm widget
            GameObject charmObject = Instantiate(charmPrefab);
            CharmWidget charmWidget = charmObject.GetComponent<CharmWidget>();

            charmObject.transform.SetParent(charmGrid.transform, false);

            // The aux is set before SetCharm so it is already stored when CharmWidget sends the
            // loaded charm to it.
            charmWidget.SetCharmAudioAux(1323893596u);
            charmWidget.SetCharm(charmNames[i]);

            tagObjects.Add(charmObject);
        }
    }

    void ClearTagObjects()
    {
        int numCharmObjects = tagObjects.Count;
        for (int i = 0; i < numCharmObjects; i++)
        {
            Destroy(tagObjects[i]);
        }
        tagObjects.Clear();
    }

    void OnKeyboardClosed(List<string> typedCharms)
    {
        SocialTrackedData.instance.RecordNewCharmTag(typedCharms);
        // An empty list is reported as Removed and any other list as Equip.
        App.Instance.EventManager.SendEvent(new PlayerUsedCharms(PlayerUsedCharms.Type.Hub,(typedCharms.Count==0) ? PlayerUsedCharms.SubType.Removed : PlayerUsedCharms.SubType.Equip,typedCharms, string.Empty));
    }
}
