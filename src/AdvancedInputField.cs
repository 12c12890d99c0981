/*
 * Switches an input row between a collapsed and an expanded look, and can draw one dot per typed
 * character in place of the text. Initialize starts it collapsed and stops the field answering
 * events itself; StartInput expands it and begins typing, and FinishInput collapses it again.
 * SetVisible holds every look change, and UpdatePasswordDots rebuilds the dot row from the field's
 * current text.
 */
using UnityEngine;
using System.Collections.Generic;

public class AdvancedInputField : MenuElement {
    public InputField Field;

    public GameObject ClosedIcon;
    public GameObject OpenIcon;

    public GameObject FieldBackground;
    public GameObject Separator;

    public tk2dTextMesh DescriptionText;
    public int ClosedDescriptionId;
    public int OpenDescriptionId;

    public bool ChangeTextSize;
    public float OpenTextSize = 1.0f;
    public float ClosedTextSize = 1.1f;

    public GameObject PasswordDot;
    private List<GameObject> passwordDots = new List<GameObject>();

    public override void Initialize()
    {
        SetVisible(false);
        Field.ResponseForEvents = false;
    }

    public void StartInput()
    {
        SetVisible(true);
        Field.StartTyping();
    }

    public void FinishInput()
    {
        SetVisible(false);
    }

    private void SetVisible(bool visible)
    {
        // Each optional part is null-checked, but Field is used without a check, so it must always
        // be set. The closed icon shows exactly when the other parts hide.
        if(ClosedIcon != null)
            ClosedIcon.renderer.enabled = !visible;

        if(OpenIcon != null)
            OpenIcon.renderer.enabled = visible;

        if(FieldBackground != null)
            FieldBackground.renderer.enabled = visible;

        if(ChangeTextSize)
            Field.GetComponent<tk2dTextMesh>().scale = visible ? OpenTextSize * Vector3.one : ClosedTextSize * Vector3.one;

        if(DescriptionText != null)
        {
            // The description comes from the language table, using the id for the current state.
            DescriptionText.text = LanguageManager.Instance.Text[visible ? OpenDescriptionId : ClosedDescriptionId];
            DescriptionText.Commit();
        }

        if(Separator != null)
            Separator.renderer.enabled = visible;
        
    }

    private void UpdatePasswordDots()
    {
        // Old dots are destroyed first, so the row always matches the current text length; null
        // text leaves no dots.
        DeletePasswordDots();

        if (Field.Text == null) return;

        for(int i = 0; i < Field.Text.Length; ++i)
        {
            GameObject dot = Instantiate(PasswordDot) as GameObject;
            dot.transform.parent = this.transform;

            Vector3 pos = dot.transform.localPosition;
            pos.z = -0.2f;
            dot.transform.localPosition = pos;

            // Each dot is scaled against FieldBackground on Y with factor 0.45, keeping its
            // aspect, so FieldBackground must be set here.
            PositionHelper.AdjustSizePerserveAspect(dot,FieldBackground,Axis.Y,0.45f,Axis.X,Axis.Y);

            // The first dot is aligned with the field's left edge; each later dot is placed from
            // the previous one with offset (1.1, 0.5), so the row chains off the last dot.
            if (passwordDots.Count > 0)
                PositionHelper.AdjustElement(dot, PositionHelper.Left, passwordDots[passwordDots.Count - 1], new Vector3(1.1f, 0.5f, 0f), Axis.X, Axis.Y);
            else
                PositionHelper.AdjustElement(dot, PositionHelper.Left, Field.gameObject, PositionHelper.Left, Axis.X, Axis.Y);
            
            passwordDots.Add(dot);
        }
    }

    private void DeletePasswordDots()
    {
        foreach (GameObject dot in passwordDots)
            Destroy(dot);
        passwordDots.Clear();
    }
}
