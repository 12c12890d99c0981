using System;
using System.Collections.Generic;

/// <summary>
/// Picks one of a fixed set of objects at random, each with its own weight (1 at the start). The
/// chance of an object is its weight over the sum of the weights. It draws from UnityEngine.Random,
/// so a seeded Random gives the same picks.
/// </summary>
public class ObjectRandom<T>
{
    #region Fields

    private readonly T[] objects;
    private readonly float[] weights;

    #endregion Fields

    #region Constructors

    public ObjectRandom(T[] objects)
    {
        this.objects = (T[])objects.Clone();
        weights = new float[objects.Length];
        for (int i = 0; i < weights.Length; i++)
        {
            weights[i] = 1f;
        }
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// The weight of an object of the set.
    /// </summary>
    public float this[T obj]
    {
        get { return weights[Array.IndexOf(objects, obj)]; }
        set { weights[Array.IndexOf(objects, obj)] = value; }
    }

    #endregion Properties

    #region Public methods

    public T Random()
    {
        return Random(null);
    }

    /// <summary>
    /// Picks among the objects the filter accepts. When all of their weights are 0 each of them is
    /// equally likely.
    /// </summary>
    public T Random(Func<T, bool> filter)
    {
        List<int> candidates = new List<int>();
        float sum = 0f;
        for (int i = 0; i < objects.Length; i++)
        {
            if (filter == null || filter(objects[i]))
            {
                candidates.Add(i);
                sum += weights[i];
            }
        }

        if (sum <= 0f)
        {
            return objects[candidates[UnityEngine.Random.Range(0, candidates.Count)]];
        }

        float r = UnityEngine.Random.value * sum;
        foreach (int i in candidates)
        {
            if (r < weights[i])
            {
                return objects[i];
            }
            r -= weights[i];
        }

        // Random.value may be 1, which falls past the last weight.
        for (int i = candidates.Count - 1; i >= 0; i--)
        {
            if (weights[candidates[i]] > 0f)
            {
                return objects[candidates[i]];
            }
        }
        return objects[candidates[candidates.Count - 1]];
    }

    #endregion Public methods
}
