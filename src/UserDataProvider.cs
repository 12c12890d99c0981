/*
 * Turns local user input into queued moves. Each new instance becomes Instance and unsubscribes
 * the previous one from UserInput, so only the latest receives input. Each move is appended, and
 * then OnMoveHandler is notified.
 */
using UnityEngine;


public class UserDataProvider : DataProvider
{
    public static UserDataProvider Instance { get; private set; }

    public UserDataProvider()
    {
        if (UserDataProvider.Instance != null)
        {
            UserDataProvider.Instance.RemoveListeners();
        }
        UserDataProvider.Instance = this;

        AddListeners();
    }

    private void AddListeners()
    {
        UserInput.Instance.OnMoveGenerated += OnInputMove;
    }

    private void RemoveListeners()
    {
        UserInput.Instance.OnMoveGenerated -= OnInputMove;
    }

    private void OnInputMove(Move move)
    {
		moves.Add(move);
		
        if (OnMoveHandler != null)
        {
            OnMoveHandler();
        }
    }
}
