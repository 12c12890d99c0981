/*
 * Keeps a clock aligned with the game server: it stores one server time and the local time at
 * which it was taken, and Now adds the local time elapsed since then. Awake seeds the clock with
 * local time, keeps the object across scene loads and makes it the static Instance. A sync
 * subscribes its handlers, sends GetServerTime and unsubscribes on the first matching reply.
 * Player-info sync replies that carry a server time also reset the clock.
 */
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Requests;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using System;
using UnityEngine;

public class ServerTimer : MonoBehaviour
{
    public static ServerTimer Instance
    {
        get;
        private set;
    }

    public bool IsSynchronized
    {
        get;
        private set;
    }

    public DateTime Now
    {
        get
        {
            // Example: the server time was set to 12:00:00 when the local clock read 10:00:00, so
            // at local 10:00:05 Now returns 12:00:05.
            return initialServerTime.Add(DateTime.Now.Subtract(initialLocalTime));
        }
    }

    private DateTime initialServerTime;
    private DateTime initialLocalTime;
    private ActionDelegate onFinish;

    public void Awake()
    {
        DontDestroyOnLoad(gameObject);

        Instance = this;

        SetCurrentServerTime(DateTime.Now);
    }

    public void Start()
    {
        SFSAPIExtensionResponses.onRequestResponse += OnSynchronizeFriendsResponse;        
    }

    public void OnApplicationPause(bool pause)
    {
        if (pause == false)
        {
            // Application will be resumed
            if (Loading.Instance == null || SFSAPICoreInternal.Instance.LoggedIn == false)
            {
                return;
            }

            Loading.Instance.Show(this, 2, null);

            IsSynchronized = false;
            SynchronizeTimeWithServer(delegate { Loading.Instance.Hide(this); });
        }
    }

    /// <summary>
    /// Offline, the clock is reset to local time and the callback fires from the scheduler after
    /// 0.05 s rather than synchronously. Online, the callback is kept in a field, so a second call
    /// before the reply replaces the first callback.
    /// </summary>
    public void SynchronizeTimeWithServer(ActionDelegate onFinish)
    {
        if (OfflineMode.IsOffline)
        {
            SetCurrentServerTime(DateTime.Now);

            Scheduler.Instance.AddTask(0.05f, delegate
            {
                if (onFinish != null)
                    onFinish();
            });

            return;
        }

        this.onFinish = onFinish;
        SFSAPIExtensionResponses.onRequestResponse += OnSynchronizeTimeResponse;
        SFSAPIConnectionResponses.ConnectionLost += OnConnectionLost;

        SFSAPIExtensionRequests.GetServerTime();
    }

    public void SetCurrentServerTime(DateTime init)
    {
        IsSynchronized = true;

        initialServerTime = init;
        initialLocalTime = DateTime.Now;
    }

    private void OnSynchronizeTimeResponse(RequestType type, SFSAPIExtensionResponses.ExtensionResponseErrorCode errorCode, SFSObject parameters)
    {
        if (type != RequestType.REQUEST_GET_SERVER_TIME)
        {
            return;
        }

        SFSAPIExtensionResponses.onRequestResponse -= OnSynchronizeTimeResponse;
        SFSAPIConnectionResponses.ConnectionLost -= OnConnectionLost;

        // Don't hide the loading screen - the SynchronizeTimeWithServer() call will do it, if required.

        if (errorCode != SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR ||
            parameters.ContainsKey(SFSAPIExtensionResponses.SERVER_TIME) == false)
        {
            SynchronizeTimeWithServer(onFinish);
            return;
        }

        long ms = parameters.GetLong(SFSAPIExtensionResponses.SERVER_TIME);
        // SERVER_TIME is read as milliseconds added to the start of 1970 as built here; for
        // example, 86,400,000 ms adds exactly one day.
        DateTime currentDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0).AddMilliseconds(ms);

        SetCurrentServerTime(currentDateTime);

        if (onFinish != null)
        {
            onFinish();
        }
    }

    /// <summary>
    /// The loading screen is hidden, but the stored callback is not invoked on this path.
    /// </summary>
    private void OnConnectionLost(string message)
    {
        SFSAPIExtensionResponses.onRequestResponse -= OnSynchronizeTimeResponse;
        SFSAPIConnectionResponses.ConnectionLost -= OnConnectionLost;

        Loading.Instance.Hide(this);
    }

    private void OnSynchronizeFriendsResponse(RequestType type, SFSAPIExtensionResponses.ExtensionResponseErrorCode errorCode, SFSObject parameters)
    {
        if (type != RequestType.REQUEST_SYNCHRONIZE_PLAYER_INFO)
        {
            return;
        }

        if (parameters.ContainsKey(SFSAPIExtensionResponses.SERVER_TIME))
        {
            long ms = parameters.GetLong(SFSAPIExtensionResponses.SERVER_TIME);
            DateTime currentDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0).AddMilliseconds(ms);

            SetCurrentServerTime(currentDateTime);
        }
    }
}
