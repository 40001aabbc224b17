/*
 * Displays a user name and picture in the profile panel; both are set from outside through the two
 * setters.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UIProfilePanel : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI userName;
    [SerializeField] private RawImage userImage;
    public void SetUserName(string name)
    {
        userName.text = name;
    }
    public void SetUserPicture(Texture texture)
    {
        userImage.texture = texture;
    }
}
