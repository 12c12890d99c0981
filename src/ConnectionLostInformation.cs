/*
 * Reacts to connection events from the server API. It shows or hides the no-internet loading
 * screen and turns request timeouts into a dialog that sends the player back to the menu or login
 * scene. It also passes login and logout responses on to the menus. Timeouts that arrive while the
 * connection is lost are only remembered, and are shown once the next connection starts. Handlers
 * are attached in Awake, so events raised before it are not seen.
 */
using UnityEngine;

public class ConnectionLostInformation : MonoBehaviour {

    private bool shouldShowTimeoutDialogAfterInternetIsActive;
    private bool outOfInternet;
    public tk2dTextMesh Text;
    
    public void Awake()
    {
        SFSAPIConnectionResponses.ConnectionLost += OnConnectionLost;
        SFSAPIConnectionResponses.ConnectStart += OnConnectionStarted;
        SFSAPIExtensionResponses.onRequestResponse += OnRequestResponse;
        SFSAPIConnectionResponses.internetConnectionDelegate += OnInternetStateChanged;
    }

    private void OnConnectionLost(string message)
    {
        Debug.Log("ConnectionLostInformation::OnConnectionLost()");
        // Until the next connection starts, timeouts only set the deferred flag.
        outOfInternet = true;
    }

    private void OnConnectionStarted(bool isReconnect)
    {
        Debug.Log("ConnectionLostInformation::OnConnectionStarted()");
        // A new connection ends the loading screen shown under this object and replays any timeout
        // dialog held back while offline.
        Loading.Instance.Hide(this);
        outOfInternet = false;
        if (shouldShowTimeoutDialogAfterInternetIsActive)
            OnTimeout();
    }

    private void OnRequestResponse(RequestType type, SFSAPIExtensionResponses.ExtensionResponseErrorCode errorCode, Sfs2X.Entities.Data.SFSObject parameters)
    {
        // Timeouts of REQUEST_PREVIEW_RANDOM never produce a dialog. An online timeout shows the
        // dialog at once and returns, so none of the checks below run for it.
        if (errorCode == SFSAPIExtensionResponses.ExtensionResponseErrorCode.TIMEOUT && type != RequestType.REQUEST_PREVIEW_RANDOM && !outOfInternet)
        {
            OnTimeout();
            return;
        }

        if (errorCode == SFSAPIExtensionResponses.ExtensionResponseErrorCode.TIMEOUT && type != RequestType.REQUEST_PREVIEW_RANDOM && outOfInternet)
            shouldShowTimeoutDialogAfterInternetIsActive = true;

        if (type == RequestType.REQUEST_LOGOUT)
            OnLogout();

        if (type == RequestType.REQUEST_LOGIN)
            OnLogin();

        if (errorCode == SFSAPIExtensionResponses.ExtensionResponseErrorCode.FACEBOOK_INVALID_LOGIN)
            MainMenuManager.Instance.ShowInfoDialog(LanguageManager.Instance.Text[120]);
    }

    private void OnLogout()
    {
        Lobby.NotifyLogout();
        ChangeMenuPlanes.Instance.Reinit();
    }

    private void OnLogin()
    {
        TankMenu.NotifyAllMenusRendererNonActual();
    }

    private void OnInternetStateChanged(bool hasConnection)
    {
        // The no-internet screen is keyed by this object, which OnConnectionStarted also uses to
        // hide it; OnTimeout clears it through HideAll.
        if (hasConnection)
            Loading.Instance.Hide(this);
        else
            Loading.Instance.Show(this, TankLoading.NoInternet, LanguageManager.Instance.Text[406]);
    }

    private void OnTimeout()
    {
        Debug.Log("ConnectionLostInformaiton::OnTimeout()");
        // The flag is cleared first, so a deferred timeout is shown once and not again at the next
        // connection start.
        shouldShowTimeoutDialogAfterInternetIsActive = false;

        Loading.Instance.HideAll();
        MainMenuManager.Instance.ShowDialog(DialogWindowType.OKDialog, LanguageManager.Instance.Text[292], delegate(DialogWindow dialog, int button)
                                                            {
                                                                      // Outside the login scene, or when auto-login is
                                                                      // possible, the player is logged out locally and the
                                                                      // menu scene is reloaded. On the login scene without
                                                                      // auto-login, the login scene is simply reloaded.
                                                                      if(SceneManager.Instance.CurrentSceneName != "LoginScene" || LoginManager.Instance.CanAutoLogin())
                                                                      {
                                                                          Lobby.NotifyLogout();

                                                                          Loading.Instance.Show(TankLoading.Logging, TankLoading.Fullscreen, "Reconnect");
                                                                          SceneManager.Instance.LoadScene("MenuScene");
                                                                          Loading.Instance.Hide(TankLoading.Logging);
                                                                      }
                                                                      else
                                                                      {
                                                                          SceneManager.Instance.LoadScene("LoginScene");
                                                                      }
                                                            }, (int)DialogButtonType.OK);
    }
}
