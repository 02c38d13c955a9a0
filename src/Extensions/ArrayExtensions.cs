/*
 * Visits every index of an array of any rank, and reads an element by index, returning false
 * instead of throwing when the index is past the end.
 */
using System;

namespace Installer.Core.Extensions;

public static class ArrayExtensions
{

    public static void ForEach(this Array array, Action<Array, int[]> action)
    {
        if ((array?.LongLength ?? 0) == 0)
        {
            return;
        }

        // The walker starts at all zeros, so for a non-empty array the action runs at least once.
        ArrayTraverse walker = new ArrayTraverse(array);
        do
        {
            if (action != null && array != null)
            {
                action(array, walker.Position);
            }
        }
        while (walker.Step());
    }

    public static bool TryGetElement<T>(this T[] array, int index, out T element)
    {
        if (array == null)
        {
            element = default;
            return false;
        }

        if (index < array.Length)
        {
            element = array[index];
            return true;
        }

        element = default;
        return false;
    }
}

internal class ArrayTraverse
{
    /// <summary>
    /// Step changes this same instance in place, so an action that wants to keep a position must
    /// copy it.
    /// </summary>
    public int[] Position;
    private readonly int[] _maxLengths;

    public ArrayTraverse(Array array)
    {
        _maxLengths = new int[array.Rank];
        for (int i = 0; i < array.Rank; ++i)
        {
            _maxLengths[i] = array.GetLength(i) - 1;
        }
        Position = new int[array.Rank];
    }

    /// <summary>
    /// Advances like an odometer, with the first dimension moving fastest. For a 2x3 array the
    /// positions are [0,0],[1,0],[0,1],[1,1],[0,2],[1,2], and the next Step returns false.
    /// </summary>
    public bool Step()
    {
        for (int i = 0; i < Position.Length; ++i)
        {
            if (Position[i] < _maxLengths[i])
            {
                Position[i]++;
                for (int j = 0; j < i; j++)
                {
                    Position[j] = 0;
                }
                return true;
            }
        }
        return false;
    }
}
