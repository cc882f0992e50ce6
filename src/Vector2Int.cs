using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Integer grid position or step, used for grid cells (Trappy fields, AI path finding). x grows to
/// the right and y grows up, so up is (0, 1). Two values are equal when both coordinates are equal,
/// which makes it usable as a list entry or dictionary key.
/// </summary>
[Serializable]
public struct Vector2Int : IEquatable<Vector2Int>
{
    #region Fields
    public int x;
    public int y;
    #endregion

    #region Constructors
    public Vector2Int(int x, int y)
    {
        this.x = x;
        this.y = y;
    }
    #endregion

    #region Static values
    public static Vector2Int zero
    {
        get { return new Vector2Int(0, 0); }
    }

    public static Vector2Int up
    {
        get { return new Vector2Int(0, 1); }
    }

    public static Vector2Int down
    {
        get { return new Vector2Int(0, -1); }
    }

    public static Vector2Int left
    {
        get { return new Vector2Int(-1, 0); }
    }

    public static Vector2Int right
    {
        get { return new Vector2Int(1, 0); }
    }

    /// <summary>
    /// (-1, -1): lies outside every grid, so it marks "no position" (e.g. no free spawn point, or
    /// a trap position the player did not choose). It survives the unsigned packed write of
    /// TrapPositionMessage, because the int cast on reading restores -1.
    /// </summary>
    public static Vector2Int invalid
    {
        get { return new Vector2Int(-1, -1); }
    }

    /// <summary>
    /// The four one-cell steps without diagonals: up, right, down, left.
    /// </summary>
    public static readonly IReadOnlyList<Vector2Int> FourDirections = new Vector2Int[]
    {
        new Vector2Int(0, 1),
        new Vector2Int(1, 0),
        new Vector2Int(0, -1),
        new Vector2Int(-1, 0),
    };
    #endregion

    #region Lengths
    /// <summary>
    /// Straight-line length; (3, 4) gives 5.
    /// </summary>
    public float magnitude
    {
        get { return Mathf.Sqrt(SqrMagnitude); }
    }

    /// <summary>
    /// Squared length, as an int, for cheap distance comparisons.
    /// </summary>
    public int SqrMagnitude
    {
        get { return x * x + y * y; }
    }
    #endregion

    #region Operators
    public static Vector2Int operator +(Vector2Int a, Vector2Int b)
    {
        return new Vector2Int(a.x + b.x, a.y + b.y);
    }

    public static Vector2Int operator -(Vector2Int a, Vector2Int b)
    {
        return new Vector2Int(a.x - b.x, a.y - b.y);
    }

    /// <summary>
    /// Steps a cell by a float direction (Vector2.left, ...); each coordinate is rounded to the
    /// nearest cell.
    /// </summary>
    public static Vector2Int operator +(Vector2Int a, Vector2 b)
    {
        return new Vector2Int(a.x + Mathf.RoundToInt(b.x), a.y + Mathf.RoundToInt(b.y));
    }

    public static bool operator ==(Vector2Int a, Vector2Int b)
    {
        return a.x == b.x && a.y == b.y;
    }

    public static bool operator !=(Vector2Int a, Vector2Int b)
    {
        return !(a == b);
    }

    public static explicit operator Vector2(Vector2Int v)
    {
        return new Vector2(v.x, v.y);
    }
    #endregion

    #region Equality
    public bool Equals(Vector2Int other)
    {
        return x == other.x && y == other.y;
    }

    public override bool Equals(object obj)
    {
        return obj is Vector2Int other && Equals(other);
    }

    public override int GetHashCode()
    {
        return (x * 397) ^ y;
    }
    #endregion

    public override string ToString()
    {
        return string.Format("({0}, {1})", x, y);
    }
}
