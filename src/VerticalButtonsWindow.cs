/*
 * Lays out a window whose background is a grid of rows. It grows or shrinks chosen rows so that a
 * vertical title and a column of buttons fit, then places the buttons below a top padding and the
 * rotated title beside them. Padding values are fractions of the background width, and row heights
 * are kept in local units, so world sizes are divided by the background's y scale.
 * PositionTitleAndButtons runs these steps in the needed order.
 */
using UnityEngine;

public class VerticalButtonsWindow : MonoBehaviour
{
	public delegate float ButtonsHeightDelegate();

	public GridTexture Background;

	public tk2dTextMesh textMesh;

	public int[] RowsForTitle;

	public int TitleRowToExpand;

	public GameObject[] Buttons;

	public float TopPadding = 0.5f;

	public float BottomPadding = 0.2f;

	public float LeftPadding = 0.8f;

	public float ButtonBottomMargin = -0.03f;

	public float TextLeftMargin = 0.05f;

	private Vector3 titlePosition;

	public void Awake()
	{
		Background.Recreate();
	}

	public void SetButtons(GameObject[] buttons)
	{
		Buttons = buttons;
	}

	public void ExpandRowToFitButtonsVertically(int rowToExpand)
	{
		ExpandRowToFitButtonsVertically(rowToExpand, GetButtonsHeight);
	}

	public void ExpandRowToFitButtonsVertically(int rowToExpand, ButtonsHeightDelegate getHeight)
	{
		float width = PositionHelper.GetSize(Background.gameObject).x;
		float height = PositionHelper.GetSize(Background.gameObject).y;
		// Example: width 4, buttons 3 tall and paddings of 0.5 and 0.2 give 3 + 2 + 0.8 = 5.8; a
		// background 5 tall grows the row by 0.8 divided by the y scale.
		float neededHeight = getHeight() + TopPadding * width + BottomPadding * width;
		if (height < neededHeight)
		{
			Background.RowHeights[rowToExpand] += (neededHeight - height) / Background.gameObject.transform.localScale.y;
			Background.Recreate();
		}
		else if (height > neededHeight)
		{
			float rowShrink = (height - neededHeight) / Background.gameObject.transform.localScale.y;
			// Shrinks below 0.001 local units are ignored, and a row never goes below zero.
			if (rowShrink > 0.001f)
			{
				Background.RowHeights[rowToExpand] -= rowShrink;
				if (Background.RowHeights[rowToExpand] < 0f)
				{
					Background.RowHeights[rowToExpand] = 0f;
				}
				Background.Recreate();
			}
		}
	}

	public void ResizeByFactor(Vector3 factor, params Axis[] axes)
	{
		ResizeTitleByFactor(factor, axes);
		ResizeButtonsByFactor(factor, axes);
	}

	public void PositionButtonsByPadding()
	{
		float width = PositionHelper.GetSize(Background.gameObject).x;
		if (Buttons.Length > 0)
		{
			// Top padding, measured in widths, becomes a fraction of the height, so the first
			// button's top sits that far below the top of the background.
			float topFraction = TopPadding * width / PositionHelper.GetSize(Background.gameObject).y;
			PositionHelper.AdjustElement(Buttons[0], PositionHelper.LeftTop, Background.gameObject, new Vector3(LeftPadding, 1f - topFraction), Axis.X, Axis.Y);
		}
		Vector3 position = base.transform.position;
		for (int i = 1; i < Buttons.Length; i++)
		{
			// Each later button is anchored to the one before it, so the whole column follows the
			// first button.
			PositionHelper.AdjustElement(Buttons[i], PositionHelper.LeftTop, Buttons[i - 1], new Vector3(0f, 0f, 0f), Axis.X, Axis.Y);
		}
	}

	public void PositionTitle()
	{
		textMesh.anchor = TextAnchor.UpperRight;
		textMesh.Commit();
		// This quaternion is close to a 90 degree turn about z, so the title reads vertically.
		textMesh.transform.localRotation = new UnityEngine.Quaternion(0f, 0f, 0.7f, 0.7f);
		float rowsAboveTitle = 0f;
		// Sums the rows with indexes below RowsForTitle[0], so the title band is taken to start at
		// that row.
		for (int j = 0; j < RowsForTitle[0]; j++)
		{
			rowsAboveTitle += Background.RowHeights[j];
		}
		float titleRowsHeight = 0f;
		for (int i = 0; i < RowsForTitle.Length; i++)
		{
			titleRowsHeight += Background.RowHeights[RowsForTitle[i]];
		}
		// The margin centres the text in the title band: a band 2 tall with text 1.2 tall leaves
		// 0.4 above and below.
		float margin = (titleRowsHeight * Background.transform.localScale.y - PositionHelper.GetSize(textMesh.gameObject).y) * 0.5f;
		float topFraction = (rowsAboveTitle * Background.transform.localScale.y + margin) / PositionHelper.GetSize(Background.gameObject).y;
		PositionHelper.AdjustElement(textMesh.gameObject, PositionHelper.LeftTop, Background.gameObject, new Vector3(TextLeftMargin, 1f - topFraction), Axis.X, Axis.Y);
	}

	public void ExpandRowToFitTitle(int rowToExpand)
	{
		float titleHeight = 0f;
		for (int i = 0; i < RowsForTitle.Length; i++)
		{
			titleHeight += Background.RowHeights[RowsForTitle[i]];
		}
		titleHeight *= Background.gameObject.transform.localScale.y;
		float textHeight = PositionHelper.GetSize(textMesh.gameObject).y;
		if (titleHeight < textHeight)
		{
			Background.RowHeights[rowToExpand] += (textHeight - titleHeight) / Background.gameObject.transform.localScale.y;
			Background.Resize();
		}
		else if (titleHeight > textHeight)
		{
			float rowShrink = (titleHeight - textHeight) / Background.gameObject.transform.localScale.y;
			if (rowShrink > 0.001f)
			{
				Background.RowHeights[rowToExpand] -= rowShrink;
				if (Background.RowHeights[rowToExpand] < 0f)
				{
					Background.RowHeights[rowToExpand] = 0f;
				}
				Background.Recreate();
			}
		}
	}

	public void PositionTitleAndButtons()
	{
		ExpandRowToFitTitle(TitleRowToExpand);
		ExpandRowToFitButtonsVertically(4);
		// Rows are resized first because button and title placement read the resized background
		// size; the window is reset to its parent's origin before placing.
		base.gameObject.transform.localPosition = UnityEngine.Vector3.zero;
		PositionButtonsByPadding();
		PositionTitle();
	}

	public void PositionTitleAndAllocPlace()
	{
		ExpandRowToFitTitle(TitleRowToExpand);
	}

	public void ResizeButtonsByFactor(Vector3 factor, params Axis[] axes)
	{
		for (int i = 0; i < Buttons.Length; i++)
		{
			PositionHelper.Resize(Buttons[i], factor, axes);
			ProcedurallyAnimatedButton animatedButton = Buttons[i].GetComponent<ProcedurallyAnimatedButton>();
			if (animatedButton != null)
			{
				// Touch boxes scale by the x factor only.
				animatedButton.ResizeTouchBox(factor.x);
			}
		}
	}

	public void ResizeTitleByFactor(Vector3 factor, params Axis[] axes)
	{
		if (textMesh != null)
		{
			PositionHelper.Resize(textMesh.gameObject, factor, axes);
			textMesh.Commit();
		}
	}

	private float GetButtonsHeight()
	{
		float totalHeight = 0f;
		for (int i = 0; i < Buttons.Length; i++)
		{
			totalHeight += PositionHelper.GetSize(Buttons[i]).y;
		}
		return totalHeight;
	}
}
