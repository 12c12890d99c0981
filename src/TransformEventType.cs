/// <summary>
/// Events passed to TransformExecutionDelegate: list begin and finish, then transform begin, end or
/// cancel.
/// </summary>
public enum TransformEventType {
	OnListBegin,
	OnListFinished,
	OnTransformBegin,
	OnTransformEnd,
	OnTransformCancel
}
