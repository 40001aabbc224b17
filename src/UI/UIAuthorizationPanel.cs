/*
 * Handles sign-in. Init clears the session token and prefills saved credentials. OnStartButton
 * checks the email and sends a login to the old API, and OnOldAuthResponse either falls back to
 * the new AuthApi or turns the old reply into profiles. Both routes end in OnAuthResponse, which
 * shows an error on the password field or builds one toggle per profile for the user to pick. The
 * logingIn flag blocks a second submit while a request is pending, and the password sits in
 * whichever of two fields the visibility toggle selects.
 */
using System.Collections.Generic;
using System.Linq;
using Api;
using Types = Api.Types;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class UIAuthorizationPanel : UIPanel
    {
        [SerializeField] private Transform userTogglePrefab;

        [SerializeField] private InputField login;
        [SerializeField] private InputField passwordField;
        [SerializeField] private InputField passwordShowField;
        [SerializeField] private Toggle isPasswordVisible;
        [SerializeField] private RectTransform loginPasswordPanel;
        [SerializeField] private RectTransform userSelectionPanel;

        /// <summary>
        /// Picks the field currently in use, so reads and writes of the password follow the
        /// show-password toggle.
        /// </summary>
        private InputField password => isPasswordVisible.isOn ? passwordShowField : passwordField;
        private List<Toggle> userList = new List<Toggle>();
        private VerticalLayoutGroup userListContent;
        private bool logingIn;

        public void Init()
        {
            //удаляем токен чтоб не возник баг после завершения игры без закрытия программы. далее при входе в игру не выкинет в окошко подтверждения активации.
            Singleton<Session>.I.Token = Session.DEFAULT_TOKEN;
            // When saved data exists, its first entry fills the login and its second the password.
            string[] data = Singleton<Session>.I.LoadLoginPassword();

            if (data != null)
            {
                login.text = data[0];
                password.text = data[1];
            }

            logingIn = false;
            if (userListContent == null)
            {
                // Looked up once and cached. The search includes inactive objects because the
                // selection panel may be hidden at this point.
                userListContent = userSelectionPanel.GetComponentInChildren<ScrollRect>(true).GetComponentInChildren<VerticalLayoutGroup>(true);
            }
            foreach (var t in userList)
            {
                // Detached before Destroy because Unity destroys objects only at the end of the
                // frame, and until then they would still sit in the layout.
                t.transform.SetParent(null);
                Destroy(t.gameObject);
            }
            userList.Clear();

            loginPasswordPanel.gameObject.SetActive(true);
            userSelectionPanel.gameObject.SetActive(false);
        }

        public void OnStartButton()
        {
            // Ignores repeated presses while a login request is pending.
            if (logingIn)
                return;

            // The login is stored trimmed and lower-cased, so the request and the saved settings
            // both use that form.
            login.text = login.text.Trim().ToLower();
            if (!SorobanUtility.IsProperEmail(login.text))
            {
                Singleton<UIPanelManager>.I.Show<ConfirmPanel>()
                    .Init(AppManager.GetLanguageString("wrong_login_password"), null, this, false);
                return;
            }
            logingIn = true;
            Singleton<Session>.I.Login = login.text;
            Singleton<Session>.I.CurrentEmail = login.text;
            string currPass = password.text.Trim();
            Singleton<Session>.I.CurrentPassword = currPass;
            // The profile selection area is shown right away, before any reply arrives.
            loginPasswordPanel.gameObject.SetActive(false);
            userSelectionPanel.gameObject.SetActive(true);

            Singleton<Session>.I.RequestLogin(login.text, currPass, OnOldAuthResponse);

        }

        private void OnOldAuthResponse(AuthResponse authResponse)
        {
            // A redirect notice or an empty reply from the old API switches the session to the new
            // API and retries the same credentials through AuthApi.
            if (authResponse?.info == "Redirect to new api" || authResponse?.data == null || authResponse.data.Length == 0)
            {
                Session.IsNewApi = true;
                AuthApi.Login(login.text, password.text.Trim(), OnAuthResponse);
                return;
            }
            Session.IsNewApi = false;

            // An old_app_version token in the first record counts as a failed login.
            if (authResponse?.data == null || authResponse.data.Length == 0 || authResponse.data[0].token.Equals("old_app_version"))
            {
                OnAuthResponse(null);
                return;
            }

            List<Types.Profile> userProfiles = authResponse.data.Select(user => new Types.Profile(user)).ToList();

            OnAuthResponse(userProfiles);
        }

        public void TogglePassword()
        {
            bool showPassword = isPasswordVisible.isOn;
            // The property is read after the toggle has changed, so it returns the field now being
            // shown. Standard content goes to the plain-text field and Password content to the
            // masked one. Copying the text across keeps the typed password when switching.
            password.contentType = showPassword
                ? InputField.ContentType.Standard
                : InputField.ContentType.Password;
            passwordShowField.gameObject.SetActive(showPassword);
            passwordField.gameObject.SetActive(!isPasswordVisible.isOn);
            if (showPassword)
            {
                passwordShowField.text = passwordField.text;
            }
            else
            {
                passwordField.text = passwordShowField.text;
            }
        }

        public void OnQuit()
        {
            Singleton<Session>.I.LogOut(null, true);
        }

        private void OnAuthResponse(List<Types.Profile> profiles)
        {
            // Cleared first so that a failed login can be retried.
            logingIn = false;
            // Null and empty lists both mean failure: the error goes into the password placeholder
            // in red, the password is cleared and the login form comes back.
            if (profiles == null || profiles.Count == 0)
            {
                var placeholder = (Text)password.placeholder;
                placeholder.text = AppManager.GetLanguageString("wrong_login_password");
                placeholder.color = Color.red;
                password.text = string.Empty;
                loginPasswordPanel.gameObject.SetActive(true);
                userSelectionPanel.gameObject.SetActive(false);
            }
            else
            {
                // Credentials are saved only after a successful login, and old toggles are removed
                // before the new list is built.
                Singleton<Session>.I.SaveLoginSettings(login.text.Trim(), password.text.Trim());

                foreach (var t in userList)
                {
                    t.transform.SetParent(null);
                    Destroy(t.gameObject);
                }
                userList.Clear();

                for (int i = 0; i < profiles.Count; i++)
                {
                    Transform createdToggle = Instantiate(userTogglePrefab);
                    createdToggle.GetComponent<UIUserAuthToggle>().Init(profiles[i], OnToggleUser);
                    createdToggle.SetParent(userListContent.transform);
                    createdToggle.localScale = Vector3.one;
                    userList.Add(createdToggle.GetComponent<Toggle>());
                }

                // A single profile is selected at once by turning its toggle on. With several
                // profiles, the selection panel stays open so the user can choose.
                if (profiles.Count == 1)
                {
                    userList[0].isOn = true;
                }
                else
                {
                    userSelectionPanel.gameObject.SetActive(true);
                }
            }
        }

        private void OnToggleUser(UIUserAuthToggle userToggle)
        {
            // Keeps only one toggle on: every toggle except the one just chosen is switched off,
            // then the selection panel closes.
            for (int i = 0; i < userList.Count; i++)
            {
                if (userList[i] != userToggle.GetComponent<Toggle>())
                {
                    userList[i].isOn = false;
                }
            }
            userSelectionPanel.gameObject.SetActive(false);
        }
    }
}
