using UnityEngine;

public class FakeDialogWindow : MonoBehaviour {
		public delegate void DialogDelegate(int button);

		private static FakeDialogWindow instance;

		private bool isDialogShown = false;
		private DialogDelegate onWindowClosed;
		private int[] buttons;
		private string dialogText;

		public static int BUTTON_OK = 0;
		public static int BUTTON_NO = 1;

		public static FakeDialogWindow Instance {
			get {
				return instance;
			}
		}

		private void Start () {
			// Keeps the first instance that starts; later ones don't replace it.
			if(instance == null) {
				instance = this;
			}
		}

		/// <summary>
		/// Blocks input to the top menu until a button is pressed. The button ids choose which
		/// buttons are drawn.
		/// </summary>
		public void ShowDialog (string text, DialogDelegate onFinish, int[] buttons) {
			isDialogShown = true;
			MainMenuManager.Instance.TopMenu.BlockInput = true;
			this.buttons = buttons;
			this.dialogText = text;
			onWindowClosed = onFinish;
		}

		void OnGUI () {
			if( isDialogShown ) {
				GUI.Label (new Rect (Screen.width / 2 - Screen.width / 8, Screen.height * 2 / 5, Screen.width * 2 / 3, Screen.height / 10), dialogText);
				for (int i = 0; i < buttons.Length; i++) {
					// A button appears only if its id is listed. Pressing it closes the dialog and
					// restores input only when a callback was given, before the callback runs, so a
					// dialog the callback opens stays shown.
					if( buttons[i] == BUTTON_OK && GUI.Button(new Rect(Screen.width/2 - Screen.width/8, Screen.height/2 + Screen.width/18, Screen.width/5, Screen.width/10), "OK")){
						if (onWindowClosed != null){
							isDialogShown = false;
							MainMenuManager.Instance.TopMenu.BlockInput = false;
							onWindowClosed (BUTTON_OK);
						}
					}

					if( buttons[i] == BUTTON_NO && GUI.Button(new Rect((Screen.width/2 + Screen.width/10), (Screen.height/2 + Screen.width/18), Screen.width/5, Screen.width/10), "NO")) {
						if (onWindowClosed != null){
							isDialogShown = false;
							MainMenuManager.Instance.TopMenu.BlockInput = false;
							onWindowClosed (BUTTON_NO);
						}
					}
				}
			}
		}
	}
