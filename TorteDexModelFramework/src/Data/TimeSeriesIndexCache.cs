/*
 * Holds two public integer arrays of equal length, both sized at construction to the division
 * count that NumDivs reports.
 */
using System;
using MathNet.Numerics.LinearAlgebra;

namespace TorteDex.ModelFramework.Data
{
    [Serializable]
    public class TimeSeriesIndexCache
    {
        public int[] i0cache;
        public int[] i1cache;
        int cl;

        /// <summary>
        /// Both arrays start zero-filled with numDivs slots, and a negative numDivs makes the
        /// allocation throw OverflowException.
        /// </summary>
        public TimeSeriesIndexCache(int numDivs)
        {
            NumDivs = numDivs;
            i0cache = new int[numDivs];
            i1cache = new int[numDivs];
        }

        public int NumDivs { get { return cl; } protected set { cl = value; } }
    }
}
