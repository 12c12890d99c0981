/*
 * Adds a summary shot count to the base statistics, stored as an int at byte offset 4 of the array
 * under HashKey.
 */
using Sfs2X.Entities.Data;
using Stats;

public class TankStatistics : Statistics
{
    private const int SummaryShotsPosition = 4;

    public TankStatistics(SFSObject data) : base(data)
    {
    }

    public int SummaryShots
    {
        get
        {
            return data.GetByteArrayPart<int>(HashKey, SummaryShotsPosition);
        }
        set
        {
            data.SetByteArrayPart<int>(HashKey, SummaryShotsPosition, value);
        }
    }

    public override void CreateNewStatistics()
    {
        // A new record zeroes both experience and shots.
        Exp = 0;
        SummaryShots = 0;
    }
}
