/// <summary>
/// Callback pair for sending a TapjoyEvent: success reports content availability, failure reports
/// an error string.
/// </summary>
public interface ITapjoyEvent {
	void SendEventSucceeded(TapjoyEvent tapjoyEvent, bool contentIsAvailable);

	void SendEventFailed(TapjoyEvent tapjoyEvent, string error);
}
