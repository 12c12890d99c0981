/*
 * Draws an immediate-mode player editor only while the current scene is MenuScene. It shows
 * identity labels, editable cash and experience, toggles for every bonus and tank type, and
 * Synchronize and Logout buttons. A layout cursor in x and y is reset by BeforeGUI on every OnGUI
 * pass and moved by each widget, so rows stack downward and toggles flow sideways until they wrap.
 */
using System;
using UnityEngine;

public class PlayerInfoEditor : MonoBehaviour
{
	private delegate T Getter<T>();

	private delegate void Setter<T>(T v);

	private float y;

	private float x;

	private float lineHeight;

	private float lineWidth;

	private float toggleLineWith;

	public void OnGUI()
	{
		if (!(SceneManager.Instance.CurrentSceneName != "MenuScene"))
		{
			BeforeGUI();
			DrawMainPart();
		}
	}

	private void BeforeGUI()
	{
		x = 10f;
		y = 10f;
		lineHeight = 30f;
		lineWidth = 450f;
		toggleLineWith = 150f;
	}

	private void DrawMainPart()
	{
		ShowLabel("NAME", CurrentPlayer.Name);
		ShowLabel("UUID", CurrentPlayer.UUID);
		ShowLabel("FBID", CurrentPlayer.Fbid);
		ShowIntOptions("CASH", PlayerInfoEditorDelegates.SetCash, PlayerInfoEditorDelegates.GetCash);
		ShowIntOptions("EXP", PlayerInfoEditorDelegates.SetExp, PlayerInfoEditorDelegates.GetExp);
		ShowLabel("====++ BONUS", string.Empty);
		foreach (TankBonus.Type bonusType in Enum.GetValues(typeof(TankBonus.Type)))
		{
			ShowBonusOptions(bonusType);
		}
		AdvanceLine();
		ShowLabel("====++ TANKS", string.Empty);
		foreach (TankType tankType in Enum.GetValues(typeof(TankType)))
		{
			ShowTankOptions(tankType);
		}
		AdvanceLine();
		ShowButton("Synchronize", Synchronize);
		ShowButton("Logout", Logout);
	}

	private void ShowLabel(string title, string content)
	{
		GUI.Label(new Rect(x, y, 0.25f * lineWidth, lineHeight), title);
		GUI.Label(new Rect(x + 0.3f * lineWidth, y, 0.7f * lineWidth, lineHeight), (content == null) ? "----" : content);
		AdvanceLine();
	}

	private void ShowIntOptions(string title, Setter<int> setter, Getter<int> getter)
	{
		GUI.Label(new Rect(x, y, 0.3f * lineWidth, lineHeight), title);
		// The field is refilled from the getter on every pass, and the setter runs only when the
		// text parses, so text like "12a" or an empty field is dropped and the stored value
		// reappears on the next frame.
		string typed = GUI.TextField(new Rect(x + 0.3f * lineWidth, y, 0.7f * lineWidth, lineHeight), getter().ToString());
		int result;
		if (int.TryParse(typed, out result))
		{
			setter(result);
		}
		AdvanceLine();
	}

	private void ShowBonusOptions(TankBonus.Type type)
	{
		ShowBoolOptions(type.ToString(), delegate(bool v)
		{
			if (v)
			{
				CurrentPlayer.Bonus.MarkTBonusAsAwarded(type);
			}
			else
			{
				CurrentPlayer.Bonus.UnmarkTBonus(type);
			}
		}, () => CurrentPlayer.Bonus.WasBonusAwarded(type));
	}

	private void ShowTankOptions(TankType type)
	{
		ShowBoolOptions(type.ToString(), delegate(bool v)
		{
			if (v)
			{
				CurrentPlayer.VirtualGoods.MarkTankAsBought(type);
			}
			else
			{
				CurrentPlayer.VirtualGoods.UnmarkTank(type);
			}
		}, () => CurrentPlayer.VirtualGoods.IsTankBought(type));
	}

	private void ShowBoolOptions(string title, Setter<bool> setter, Getter<bool> getter)
	{
		// The setter runs on every GUI pass with the toggle's state, so the mark or unmark call
		// repeats even when nothing was clicked.
		setter(GUI.Toggle(new Rect(x, y, toggleLineWith, lineHeight), getter(), title));
		x += toggleLineWith;
		// Wraps to a new row when another toggle would pass the screen edge; with a 150 width on
		// an 800 wide screen, wrapping happens once x exceeds 650.
		if (x > Screen.width - toggleLineWith)
		{
			x = 10f;
			AdvanceLine();
		}
	}

	private void ShowButton(string title, ActionDelegate onPress)
	{
		if (GUI.Button(new Rect(x, y, 0.6f * lineWidth, lineHeight), title) && onPress != null)
		{
			onPress();
		}
		AdvanceLine();
	}

	private void AdvanceLine()
	{
		x = 10f;
		y += lineHeight;
	}

	private void Synchronize()
	{
		// Disabling the component stops OnGUI, which hides the editor until the synchronize
		// callback turns it back on.
		base.enabled = false;
		CurrentPlayer.Synchronize(delegate
		{
			base.enabled = true;
		});
	}

	private void Logout()
	{
		MainMenuManager.Instance.EnableInput = true;
		MainMenuManager.Instance.MenuCamera.enabled = true;
		MenuBackground.Instance.BackgroundCamera.enabled = true;
		TransformManager.Instance.RemoveAllTransforms();
		Scheduler.Instance.Clear();
		LoginManager.Instance.Logout();
		Scene loginScene = GameObject.Find("LoginScene").GetComponent<Scene>();
		// InitMenu is LoginMenu only during the LoadScene call and is reset to WelcomeMenu right
		// after it.
		loginScene.InitMenu = "LoginMenu";
		SceneManager.Instance.LoadScene("LoginScene");
		loginScene.InitMenu = "WelcomeMenu";
	}
}
