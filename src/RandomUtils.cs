using UnityEngine;

public static class RandomUtils
{
    /// <summary>
    /// A random int in [min, max) other than except; min when the range holds nothing else.
    /// </summary>
    public static int GetRadomExpect(int min, int max, int except)
    {
        if (except < min || except >= max)
            return Random.Range(min, max);
        if (max - min < 2)
            return min;

        int value = Random.Range(min, max - 1);
        return value >= except ? value + 1 : value;
    }
}
