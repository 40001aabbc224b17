/*
 * Loads the school when only this sign is clicked, by a non-guest who is not busy playing. While
 * the AR scene is loaded, clicks count only from the Main camera place.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class SchoolSign : Clickable
{
    protected override void Clicked(Component[] components)
    {
        if (SceneManager.GetSceneByName("AR").isLoaded && SceneCamera.Instance.CurrentCameraPlace != SceneCameraPlace.Main)
            return;

        if (components != null && components.Length == 1 && components[0] == transform && !Session.I.IsGuest && !Session.I.IsBusyPlaying)
        {
            Session.I.LoadSchool();
        }
    }
}
