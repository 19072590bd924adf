/*
 * A value type naming a grid cell by Z and X indices. Its field-wise equality lets it be searched
 * in lists such as the jet's trail.
 */
using System;

public struct CellPosition : IEquatable<CellPosition>
{
    public static CellPosition Zero
    {
        get
        {
            return s_Zero;
        }
    }

    public int iz;

    public int ix;

    public CellPosition(int iz, int ix)
    {
        this.iz = iz;
        this.ix = ix;
    }

    public override bool Equals(object obj)
    {
        return obj is CellPosition && Equals((CellPosition)obj);
    }

    public bool Equals(CellPosition other)
    {
        return iz == other.iz && ix == other.ix;
    }

    public override int GetHashCode()
    {
        // XOR of the two hashes. A cell and its mirror, such as [2,5] and [5,2], share a hash code
        // but still compare unequal.
        return iz.GetHashCode() ^ ix.GetHashCode();
    }

    /// <summary>
    /// Formats as "[iz,ix]", for example "[3,7]".
    /// </summary>
    public override string ToString()
    {
        return string.Format("[{0},{1}]", iz, ix);
    }

    private static readonly CellPosition s_Zero = new CellPosition(0, 0);
}
