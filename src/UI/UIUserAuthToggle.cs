/*
 * List entry for one profile that shows its name and, when its Toggle is on, either selects that
 * profile for the session or shows a block message.
 */
using System;
using Api.Types;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class UIUserAuthToggle : MonoBehaviour
    {
        private const int UserNameMaxLength = 19;

        public Text nameLabel;

        private Action<UIUserAuthToggle> _userChoosenMethod;
        private Profile _user;

        public void Init(Profile user, Action<UIUserAuthToggle> method)
        {
            _userChoosenMethod = method;
            _user = user;
            // A 25-character name shows its first 19 characters followed by "...", while a name of
            // exactly 19 characters shows in full.
            if (user.name.Length > UserNameMaxLength)
                nameLabel.text = $"{user.name.Substring(0, UserNameMaxLength)}...";
            else
                nameLabel.text = user.name;
        }

        public void OnToggle()
        {
            // Calls made while the Toggle on this object is off do nothing.
            if (!GetComponent<Toggle>().isOn)
                return;

            // Only normal or edited status counts as usable; a null profile or any other status
            // falls through to the block message.
            if (_user != null)
                if (_user.status == (int)EProfileStatus.normal || _user.status == (int)EProfileStatus.edited)
                {
                    // The callback runs before the auth mode, the chosen user and the session
                    // credentials are switched.
                    _userChoosenMethod(this);
                    Singleton<FirebaseHelper>.I.mode = AuthMode.Soroban;
                    Singleton<FirebaseHelper>.I.sorobanUser = _user;
                    Session.needProfileSelect = true;
                    Singleton<Session>.I.SetUserCredentials(_user);
                    return;
                }
            
            // The action passed to the confirm panel opens the user type panel.
            Singleton<UIPanelManager>.I.Show<ConfirmPanel>().Init(AppManager.GetLangString("block_status"),
                () =>
                {
                    Singleton<UIPanelManager>.I.Show<UIUserTypePanel>();
                }, null, false);
        }
    }
}
