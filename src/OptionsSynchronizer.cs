using System.Collections.Generic;
using Sfs2X.Entities.Data;

/// <summary>
/// Sends one option change to the server (through SFSAPIExtensionInternal.SynchronizeOptionsPrepare)
/// and reports through OnSynchronizedOption whether the server took it. Created on first use.
/// </summary>
public class OptionsSynchronizer
{
	#region Types
	public enum SynchValueType
	{
		SYNCH_NOTIFICATIONS,
		SYNCH_ALLOW_RANDOM,
		SYNCH_LANGUAGE,
		SYNCH_NICK,
		SYNCH_EMAIL,
		SYNCH_PASSWORD,
	}

	public delegate void SynchronizedOptionDelegate(bool success, SynchValueType type, string value, bool pushEnabled, bool allowRandomEnabled);

	/// <summary>
	/// A change sent and not yet answered.
	/// </summary>
	private class PendingOption
	{
		public SynchValueType type;
		public string value;
		public bool pushEnabled;
		public bool allowRandomEnabled;
	}
	#endregion

	#region Fields
	public static event SynchronizedOptionDelegate OnSynchronizedOption;

	private static OptionsSynchronizer instance;

	private List<PendingOption> pending = new List<PendingOption>();
	#endregion

	public static OptionsSynchronizer Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new OptionsSynchronizer();
			}
			return instance;
		}
	}

	private OptionsSynchronizer()
	{
		SFSAPIExtensionResponses.onRequestResponse += OnRequestResponse;
	}

	#region Public methods
	/// <summary>
	/// value is the new nick, email, password or language code; the push and random-attack
	/// settings go with every change made by the user (calledByUser).
	/// </summary>
	public void SynchronizeOption(SynchValueType type, string value, bool pushEnabled, bool allowRandomEnabled, bool calledByUser)
	{
		PendingOption option = new PendingOption();
		option.type = type;
		option.value = value;
		option.pushEnabled = pushEnabled;
		option.allowRandomEnabled = allowRandomEnabled;
		pending.Add(option);

		SFSAPIExtensionInternal.SynchronizeOptionsPrepare(
			type == SynchValueType.SYNCH_NICK ? value : null,
			type == SynchValueType.SYNCH_EMAIL ? value : null,
			type == SynchValueType.SYNCH_PASSWORD ? value : null,
			null,
			type == SynchValueType.SYNCH_LANGUAGE ? value : null,
			pushEnabled, allowRandomEnabled, calledByUser);
	}
	#endregion

	#region Private methods
	/// <summary>
	/// The server answers with a byte per field it got under "d" (0 = accepted). A reply that
	/// holds none of the pending fields (e.g. a push data sync) is not ours. An error (timeout)
	/// fails every pending change, since the queue drops them all.
	/// </summary>
	private void OnRequestResponse(RequestType type, SFSAPIExtensionResponses.ExtensionResponseErrorCode errorCode, SFSObject parameters)
	{
		if (type != RequestType.REQUEST_SYNCHRONIZE_OPTIONS || pending.Count == 0)
		{
			return;
		}

		if (errorCode != SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR)
		{
			List<PendingOption> failed = pending;
			pending = new List<PendingOption>();
			foreach (PendingOption option in failed)
			{
				Report(false, option);
			}
			return;
		}

		if (!parameters.ContainsKey(SFSAPIExtensionInternal.SYNCHRONIZE_OPTIONS_DATA))
		{
			return;
		}

		ISFSObject result = parameters.GetSFSObject(SFSAPIExtensionInternal.SYNCHRONIZE_OPTIONS_DATA);
		foreach (PendingOption option in pending)
		{
			string key = GetKey(option.type);
			if (result.ContainsKey(key))
			{
				pending.Remove(option);
				Report(result.GetByte(key) == 0, option);
				return;
			}
		}
	}

	private static string GetKey(SynchValueType type)
	{
		switch (type)
		{
			case SynchValueType.SYNCH_NOTIFICATIONS:
				return SFSAPIExtensionInternal.PUSH_STATUS;
			case SynchValueType.SYNCH_ALLOW_RANDOM:
				return SFSAPIExtensionInternal.ALLOW_RANDOM_ATTACK;
			case SynchValueType.SYNCH_LANGUAGE:
				return SFSAPIExtensionInternal.SYNCHRONIZE_OPTIONS_LANGUAGE;
			case SynchValueType.SYNCH_NICK:
				return SFSAPIExtensionInternal.NICK;
			case SynchValueType.SYNCH_EMAIL:
				return SFSAPIExtensionInternal.EMAIL;
			default:
				return SFSAPIExtensionInternal.PASSWORD;
		}
	}

	private static void Report(bool success, PendingOption option)
	{
		if (OnSynchronizedOption != null)
		{
			OnSynchronizedOption(success, option.type, option.value, option.pushEnabled, option.allowRandomEnabled);
		}
	}
	#endregion
}
