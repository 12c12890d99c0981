/// <summary>
/// Niezależny od planszy obiekt życia 
/// </summary>
public class IndependentLife : IndependentObject
{
    public override WorldObjectData ToData()
    {
        // Only position and velocity are saved; this object is not tied to the map.
        return new IndependentLifeData() {Position = Position, Velocity = Velocity};
    }
}
