/// <summary>
/// Niezależny od planszy obiekt pieniędzy
/// </summary>
public class IndependentMoney : IndependentObject
{
    public override WorldObjectData ToData()
    {
        // Only position and velocity are saved; this object is not tied to the map.
        return new IndependentMoneyData() { Position = Position, Velocity = Velocity };
    }
}
