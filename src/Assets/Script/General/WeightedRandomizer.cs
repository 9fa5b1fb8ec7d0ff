/*
 * Picks one item at random with probability proportional to its integer weight; From only infers
 * the type argument.
 */
using System;
using System.Collections.Generic;

public static class WeightedRandomizer
{
    public static WeightedRandomizer<R> From<R>(List<KeyValuePair<R, int>> spawnRate)
    {
        return new WeightedRandomizer<R>(spawnRate);
    }
}

public class WeightedRandomizer<T>
{
    private List<KeyValuePair<T, int>> _weights;

    public WeightedRandomizer(List<KeyValuePair<T, int>> weights)
    {

        this._weights = weights;
    }

    /// <summary>
    /// Sorts the caller's list in place by ascending weight, draws r in [0, total) and subtracts
    /// weights until r falls inside one: weights A=1, B=3 give A for r=0 and B for r=1 to 3. If
    /// none is chosen, as with all-zero weights, the last, heaviest item is returned.
    /// </summary>
    private static Random _random = new Random(); public T TakeOne()
    {
        List<KeyValuePair<T, int>> sortWeightList = this.Sort(this._weights); int maxPossibleWeight = 0;
        foreach (KeyValuePair<T, int> pair in this._weights)
        {
            maxPossibleWeight += pair.Value;
        }

        int randomNumber = _random.Next(0, maxPossibleWeight);

        T result = sortWeightList[sortWeightList.Count - 1].Key;
        foreach (var item in sortWeightList)
        {
            if (randomNumber < item.Value)
            {
                result = item.Key;
                break;
            }
            randomNumber -= item.Value;
        }

        return result;
    }

    private List<KeyValuePair<T, int>> Sort(List<KeyValuePair<T, int>> list)
    {
        list.Sort(delegate (KeyValuePair<T, int> firstPair, KeyValuePair<T, int> nextPair)
        {
            return firstPair.Value.CompareTo(nextPair.Value);
        });
        return list;
    }
}
