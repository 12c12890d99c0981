/// <summary>
/// Two independent object kinds, matching WorldObjectType's IndependentLife and IndependentMoney.
/// </summary>
public enum IndependentObjectType
{
    Life,
	Money
}
