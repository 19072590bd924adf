/*
 * Extension helpers: tests for emptiness and predicate matches over sequences, plus two
 * Orientation mappings the jet uses. One gives a yaw of 90 degrees per heading step; the other
 * gives each heading's grid index offset.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

public static class __TypeExtentions__
{
    public static bool Exists<T>(this IEnumerable<T> This)
    {
        return This.Any();
    }

    /// <summary>
    /// Returns false for a null predicate without enumerating; otherwise it stops at the first
    /// match.
    /// </summary>
    public static bool Exists<T>(this IEnumerable<T> This, Func<T, bool> Predicate)
    {
        if (Predicate == null)
        {
            return false;
        }
        foreach (T Element in This)
        {
            if (Predicate(Element))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// North gives 0, East 90, South 180 and West 270 degrees around Y.
    /// </summary>
    public static Vector3 GetEulerAngles(this Orientation This)
    {
        return new Vector3(0f, (int)This * 90f, 0f);
    }

    /// <summary>
    /// Rows follow Orientation order as (Z, X) steps: North +Z, East +X, South -Z, West -X. East
    /// from cell [4,2] leads to [4,3].
    /// </summary>
    private static readonly int[,] s_OrientationDelta = 
    {
        { +1, 0 },
        { 0, +1 },
        { -1, 0 },
        { 0, -1 }
    };

    public static int GetDestinationZ(this Orientation This, int IndexZ)
    {
        return IndexZ + s_OrientationDelta[(int)This, 0];
    }

    public static int GetDestinationX(this Orientation This, int IndexX)
    {
        return IndexX + s_OrientationDelta[(int)This, 1];
    }
}
