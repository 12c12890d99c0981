using System;

using UnityEngine;

/// <summary>
/// A debug panel that shows the game camera's radius, angle, rotation and scale as text fields with
/// sliders and applies any edit at once. Angles are shown in degrees and converted back to radians
/// before they are passed to SetCameraImmediately.
/// </summary>
public class GameCameraTest : MonoBehaviour
{
    private bool debug = false;

	private void Start ()
	{
	
	}

    public void OnGUI()
    {
        if (debug)
        {
		    ShowCameraMenu();
		}
	}
	
	private void ShowCameraMenu()
	{
	    float radius = GameCamera.Instance.Position.Absolute;
		// Radians to degrees: an argument of π/2 gives 90.
		float angle = 180 / Mathf.PI * GameCamera.Instance.Position.Argument;
		float rotation = 180 / Mathf.PI * GameCamera.Instance.Rotation;
		float scale = GameCamera.Instance.Scale;
		
		ShowSlider("Radius", 10, ref radius, 0, 10 * Map.Instance.Planet.Radius);
		ShowSlider("Angle", 50, ref angle, 0, 360);
		ShowSlider("Rotation", 90, ref rotation, 0, 360);
		ShowSlider("Scele", 130, ref scale, Balance.CurrentBalance.MinCameraSize, Balance.CurrentBalance.MaxCameraSize);
		
		// Runs every OnGUI pass, so the camera is set again even when nothing was edited.
		GameCamera.Instance.SetCameraImmediately(Complex.FromPolar(radius, Mathf.PI / 180 * angle), Mathf.PI / 180 * rotation, scale);
	}
	
	private void ShowSlider(string name, int pos, ref float p, float min, float max)
	{
	    GUI.Label(new Rect(10, pos, 150, 40), name);
		
		float before = p;
		string valueText = before.ToString();
		string typedText = GUI.TextField(new Rect(170, pos, 100, 30), valueText, 25);
		string sliderText = GUI.HorizontalSlider(new Rect(280, pos, 150, 30), before, min, max).ToString();
		
		// A change is found by comparing against the text of the old value. A typed string that
		// Convert.ToSingle cannot parse makes it throw.
		if(!valueText.Equals(typedText))
		{	
		   p = Convert.ToSingle(typedText);
		}
		// Checked after the text field, so if both changed in the same pass, the slider value
		// wins.
		if(!valueText.Equals(sliderText))
		{	
		   p = Convert.ToSingle(sliderText);
		}
	}
}
