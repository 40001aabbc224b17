namespace UI
{
    /// <summary>
    /// The choice after the greeting: sign in with a school account, or play as a guest.
    /// </summary>
    public class UIUserTypePanel : UIPanel
    {
        public void OnSignIn()
        {
            Singleton<UIPanelManager>.I.Show<UIAuthorizationPanel>().Init();
        }

        /// <summary>
        /// A null profile gives the guest credentials, which lead on to the start menu.
        /// </summary>
        public void OnGuest()
        {
            Singleton<FirebaseHelper>.I.mode = AuthMode.Guest;
            Session.IsNewApi = false;
            Singleton<Session>.I.SetUserCredentials((Api.Types.Profile)null);
        }
    }
}
