using System;
using System.Collections;
using System.Collections.Generic;

namespace Libra.Core
{
    /// <summary>
    /// provides an advanced Compare method to compare an array agaisnt anoter, with custom condition.
    /// </summary>
    public class SequenceComparerCustom : IComparer<IList<double>>
    {
        /// <summary>
        /// Markers hold one flag per position. True ranks larger values later, and false reverses
        /// that.
        /// </summary>
        public SequenceComparerCustom(bool[] markers)
        {
            Markers = markers;
        }

        public bool[] Markers { get; }

        /// <summary>
        /// Ranking is decided at the first position where the values differ. For example, with
        /// markers {true,false}, comparing {1,5} to {1,3} returns -1, because 5&gt;3 is flipped.
        /// </summary>
        public int Compare(IList<double> x, IList<double> y)
        {
            // Fast checks
            if (x == null || y == null || null == Markers) { throw new Exception("Null arrays are not valid"); }

            // Both sequences and the markers must all have the same length, or the method throws.
            if (x.Count != y.Count || x.Count != Markers.Length) { throw new Exception("Invalid count"); }

            for (int i = 0; i < x.Count; i++)
            {
                if (!x[i].Equals(y[i]))
                {
                    int result = x[i] > y[i] ? 1 : -1;
                    return (Markers[i] ? result : (result * -1));
                }
            }

            return 0;
        }
    }

    /// <summary>
    /// Compares two sequences using a specified element comparer.
    /// </summary>
    /// <typeparam name="T">Sequence type</typeparam>
    public class SequenceComparerGeneric<T> : IComparer<IEnumerable<T>>
    {
        private readonly IComparer<T> comparer;

        /// <summary>
        /// Constructs a new comparer using the given element comparer.
        /// </summary>
        /// <param name="comparer">The comparer to use for element comparisons;
        /// may be null, in which case the default comparer is used.</param>
        public SequenceComparerGeneric(IComparer<T> comparer = null)
        {
            // When no comparer is given, Comparer<T>.Default is used.
            this.comparer = comparer ?? Comparer<T>.Default;
        }

        /// <summary>
        /// Compares two sequences.
        /// </summary>
        /// <param name="x">The first sequence</param>
        /// <param name="y">The second sequence</param>
        /// <returns>-1 if x is earlier in the sort order than y,
        /// 1 if x is later in the sort order than y or 0 if they are equal.</returns>
        public int Compare(IEnumerable<T> x, IEnumerable<T> y)
        {
            // The comparison is lexicographic. For example, {1,2} against {1,2,3} returns -1,
            // because a sequence that is a prefix of the other sorts first.
            using (var enumeratorX = x.GetEnumerator())
            using (var enumeratorY = y.GetEnumerator())
            {
                while (true)
                {
                    var enumX = enumeratorX.MoveNext();
                    var enumY = enumeratorY.MoveNext();
                    // Both enumerators advance together, so the sequences are read only once and
                    // may be lazy.
                    if (enumX && !enumY) return 1;
                    if (enumY && !enumX) return -1;
                    if (!enumX && !enumY) return 0;
                    int result = comparer.Compare(enumeratorX.Current, enumeratorY.Current);
                    if (result != 0) return result;
                }
            }
        }
    }
}
