// Stands in for the native side's answering of the social plug-ins (FacebookPlugin, TwitterPlugin):
// a native plug-in answers a request on a later frame, so answers wait here and go out in the next
// Update, in the order they were asked, the game's callback slots being read then.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class LaterAnswers : MonoBehaviour
{
    private readonly List<Action> answers = new List<Action>();

    protected void Answer(Action answer)
    {
        answers.Add(answer);
    }

    protected void Update()
    {
        if (answers.Count == 0)
        {
            return;
        }
        Action[] due = answers.ToArray();
        answers.Clear();
        foreach (Action answer in due)
        {
            answer();
        }
    }
}
