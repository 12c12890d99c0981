// Stands in for the Tapjoy SDK's event class (TapjoyEvent), which the game names only as the
// argument of its ITapjoyEvent callbacks. No Tapjoy event is ever sent here.
public class TapjoyEvent
{
}
