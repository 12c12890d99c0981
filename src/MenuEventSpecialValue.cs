/// <summary>
/// Special value of a button's click event.
/// </summary>
public enum MenuEventSpecialValue
{
	ButtonPressed = 2
}
