/*
 * An integer 2D point that compares by both coordinates, so it can serve as a dictionary or set
 * key.
 */
using System;

[Serializable]
public struct IntVector2 : IEquatable<IntVector2>
{
    public int x;
    public int y;

    public IntVector2(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public bool Equals(IntVector2 other)
    {
        return other.x == x && other.y == y;
    }

    public override bool Equals(object obj)
    {
        if (obj == null || obj.GetType() != GetType() || obj.GetHashCode() != GetHashCode())
        {
            return false;
        }

        IntVector2 other = (IntVector2)obj;
        return other.x == x && other.y == y;
    }

    public override int GetHashCode()
    {
        // Shifts x by 8 bits and adds y, so (1, 2) hashes to 258. Equal points always hash alike,
        // which lets Equals(object) bail out early when the hashes differ.
        return (x << 8) + y;
    }
}
