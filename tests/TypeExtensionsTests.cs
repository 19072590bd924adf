/*
 * Checks the Orientation extensions and Exists. North through West map to yaws of 0, 90, 180 and
 * 270, and to a one-step move of +z, +x, -z and -x. Exists is true when a sequence has any element
 * or any match, and false for an empty sequence, no match or a null predicate.
 */
using UnityEngine;
using Xunit;

public class TypeExtensionsTests
{
    [Fact]
    public void OrientationsGiveTheirAnglesAndNeighbourCells()
    {
        float[] Angles = { 0f, 90f, 180f, 270f };
        int[] DeltaZ = { 1, 0, -1, 0 };
        int[] DeltaX = { 0, 1, 0, -1 };
        for (var Heading = Orientation.North; Heading <= Orientation.West; Heading++)
        {
            Assert.Equal(new Vector3(0f, Angles[(int)Heading], 0f), Heading.GetEulerAngles());
            Assert.Equal(5 + DeltaZ[(int)Heading], Heading.GetDestinationZ(5));
            Assert.Equal(7 + DeltaX[(int)Heading], Heading.GetDestinationX(7));
        }
    }

    [Fact]
    public void ExistsTellsWhetherASequenceHasAnElementOrOneThatMatches()
    {
        Assert.True(new[] { 1, 2 }.Exists());
        Assert.True(new[] { 0 }.Exists());
        Assert.False(new int[0].Exists());
        Assert.False(new string[0].Exists());
        Assert.True(new[] { 1, 2 }.Exists(I => I == 2));
        Assert.False(new[] { 1, 2 }.Exists(I => I == 3));
        Assert.False(new[] { 1, 2 }.Exists(null));
    }
}
