/*
 * Sends the app's scene navigator to the map when clicked.
 */
using UnityEngine;
using LanroNix.Audio;
using Bejeweled;

public class UIButtonGoToMap : MonoBehaviour
{
    public void OnClick()
    {
        App.SceneNavigator.GoToMap();
    }
}
