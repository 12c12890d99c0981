/// <summary>
/// Keeps the last Size samples; an older sample is dropped when a new one comes. MakeStats passes
/// the kept samples, oldest first, to a statistic such as a sum.
/// </summary>
public class SampleManager<T>
{
    #region Fields

    private readonly T[] samples;
    private int count;
    private int next;

    #endregion Fields

    #region Constructors

    public SampleManager(int size)
    {
        samples = new T[size];
    }

    #endregion Constructors

    #region Public methods

    public void Clear()
    {
        count = 0;
        next = 0;
    }

    public void AddSample(T sample)
    {
        samples[next] = sample;
        next = (next + 1) % samples.Length;
        if (count < samples.Length)
        {
            count++;
        }
    }

    /// <summary>
    /// With no samples the statistic gets an empty array.
    /// </summary>
    public T MakeStats(System.Func<T[], T> statistic)
    {
        T[] kept = new T[count];
        int first = (next - count + samples.Length) % samples.Length;
        for (int i = 0; i < count; i++)
        {
            kept[i] = samples[(first + i) % samples.Length];
        }
        return statistic(kept);
    }

    #endregion Public methods
}
