/*
 * Draws a progress bar that shortens along one side, plus a name label trimmed to fit. InitBar,
 * called from Awake, records the bar's full X scale, its texture tiling and a shifted start x.
 * SetProgress builds each new scale, tiling and position from those values.
 */
using UnityEngine;

public class GuiBar : MonoBehaviour {
	
	public tk2dTextMesh NameText;
	public GameObject Bar;
	public tk2dSprite Background;
	public bool ChangeSign = false;
	
	private float maxBarLength;
	private float initBarLeft;
	private Vector3 initBarScale;
	private Vector2 initBarTiling;
	/// <summary>
	/// -10 is outside 0..1, so the first SetProgress call always does the work.
	/// </summary>
	private float lastPercent = -10;
	private float maxTextLength;
	
	public void Awake() {
		InitBar();
	}
	
	public void SetPlayerName(string name) {
		// The label may use 90% of the bar's width; Abs keeps the limit positive.
		maxTextLength = PositionHelper.GetSize(Bar).x*0.9f;
		NameText.text = name;
		NameText.Commit();
		TextHelper.EndWithDotsIfNeeded(NameText, Mathf.Abs(maxTextLength));
	}
	
	public void SetProgress(float percent) {
		if (percent == lastPercent) {
			return; //Discard calculations, because we already have what we want
		}
		
		percent = MathHelper.Bound(percent, 0, 1);
		float xPercent = percent * maxBarLength;
		Bar.transform.localScale = new Vector3(xPercent , initBarScale.y ,initBarScale.z);
		// Tiling shrinks with the scale, so the texture is cut off rather than squeezed.
		Bar.renderer.material.mainTextureScale = new Vector2(percent*initBarTiling.x, initBarTiling.y);
		
		float sign = ChangeSign ? (-1) : (1);
		// With start x x0 and scale s, InitBar stored x0+5s·sign, so this gives x0 at percent 1
		// and x0+2.5s·sign at percent 0.5.
		Bar.transform.localPosition = new Vector3(initBarLeft - sign*5*Bar.transform.localScale.x, Bar.transform.localPosition.y, Bar.transform.localPosition.z);
		lastPercent = percent;
	}
	
	private void InitBar() {
		float sign = ChangeSign ? (-1) : (1);
		
		maxBarLength = Bar.transform.localScale.x;
		initBarLeft = Bar.transform.localPosition.x + sign*5*Bar.transform.localScale.x;
		
		initBarScale = Bar.transform.localScale;
		initBarTiling = Bar.renderer.material.mainTextureScale;
	}
}
