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
    /// The weight of an object of the set; a negative weight counts as 0.
    /// </summary>
    public float this[T obj]
    {
        get { return weights[IndexOf(obj)]; }
        set { weights[IndexOf(obj)] = value; }
    }

    #endregion Properties

    #region Public methods

    public T Random()
    {
        return Random(null);
    }

    /// <summary>
    /// Picks among the objects the filter accepts. When all of their weights are 0 each of them is
    /// equally likely. Throws InvalidOperationException when the filter accepts none.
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
                sum += Math.Max(weights[i], 0f);
            }
        }

        if (candidates.Count == 0)
        {
            throw new InvalidOperationException("No object to pick from");
        }

        if (sum <= 0f)
        {
            return objects[candidates[UnityEngine.Random.Range(0, candidates.Count)]];
        }

        float r = UnityEngine.Random.value * sum;
        foreach (int i in candidates)
        {
            float weight = Math.Max(weights[i], 0f);
            if (r < weight)
            {
                return objects[i];
            }
            r -= weight;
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

    #region Private methods

    private int IndexOf(T obj)
    {
        int index = Array.IndexOf(objects, obj);
        if (index < 0)
        {
            throw new KeyNotFoundException("Not an object of this set: " + obj);
        }
        return index;
    }

    #endregion Private methods
}
