/*
 * On scene start, shows a fullscreen loading screen under the Logging key and begins auto-login,
 * but only when auto-login is possible and the game is not offline.
 */
using UnityEngine;

public class AutoLogin : MonoBehaviour {
    private void Start() {
        if (LoginManager.Instance.CanAutoLogin() && !OfflineMode.IsOffline) {
            Loading.Instance.Show(TankLoading.Logging, TankLoading.Fullscreen, LanguageManager.Instance.Text[279]);

            LoginManager.Instance.AutoLogin();
        }
    }
}
