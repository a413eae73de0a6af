using System;
using System.Collections.Generic;
using System.Linq;
using static Libra.Core.AlgebraRoutines;

namespace Libra.Core
{
  // Collection operations.
  public static class CollectionRoutines
  {
    #region Basic operations

    // Relative complement.
    public static IEnumerable<T> Difference<T>(IEnumerable<T> set1, IEnumerable<T> set2) => set1.Except(set2);
    /// <summary>
    /// Except also drops duplicates from set1, so the result is a distinct sequence even when set2
    /// is not in it.
    /// </summary>
    public static IEnumerable<T> Difference<T>(IEnumerable<T> set1, T set2) => set1.Except(new List<T>() { set2 });

    // Element access; Value must be between [minBound, maxBound].
    public static T GetInRange<T>(this IEnumerable<T> collection, double value = 0, double minBound = 0, double maxBound = 1) {
      // Maps value linearly onto an index; with 4 items on [0,1], value 0.6 gives Floor(2.4) = 2.
      // Equal bounds divide by zero.
      var index = AlgebraRoutines.Floor((value - minBound) / (maxBound - minBound) * collection.Count());
      // value == maxBound lands one past the end, so it is pulled back onto the last element;
      // values outside the bounds still throw.
      if (index == collection.Count()) index--;
      return collection.ElementAt(index);
    }

    // Convert a dictionary from U type to V type (U must be a subclass of V)
    public static Dictionary<T, V> Cast<T, U, V>(this IDictionary<T, U> dictionary) where U : V => dictionary.ToDictionary(entry => entry.Key, entry => (V)entry.Value);

    // Covert a list of one type of elements T into another of type U (T must be a subclass of U).
    public static List<U> Cast<T, U>(this List<T> list) => list.Cast<U>().ToList();

    // Transpose a 2-dimensional array of elements type T.
    public static T[,] Transpose2D<T>(this T[,] array) {
      var transpose = new T[array.GetLength(1), array.GetLength(0)];
      for (var i = 0; i < array.GetLength(0); i++) {
        for (var j = 0; j < array.GetLength(1); j++) transpose[j, i] = array[i, j];
      }
      return transpose;
    }

    // Swap key with value on dictionaries.
    public static Dictionary<U, T> Swap<T, U>(this IDictionary<T, U> dictionary) {
      var swap = new Dictionary<U, T>();
      // Add throws on a repeated value, so the values of the source must be distinct.
      foreach (var entry in dictionary) swap.Add(entry.Value, entry.Key);
      return swap;
    }

    // Shifting of list of elements type T; 'start' is the index of the rightmost item.
    public static IEnumerable<T> CircularShift<T>(this IEnumerable<T> collection, int start) {
      // A negative start counts from the end: with 5 items, -2 gives 5 - 2 = 3. An empty
      // collection divides by zero here.
      if (start >= 0) start %= collection.Count(); else start = collection.Count() - AlgebraRoutines.Abs(start) % collection.Count();
      var current = -1;
      var enu = collection.GetEnumerator();
      // First yields the tail from 'start' on, then restarts to yield the head, so the item at
      // start - 1 comes last.
      while (enu.MoveNext()) if (++current >= start)
          yield return enu.Current;
      // Reset is not supported by iterator-block enumerators, so this works only for collections
      // whose enumerator implements it, such as List.
      enu.Reset();
      current = -1;
      while (++current < start) {
        enu.MoveNext();
        yield return enu.Current;
      }
    }
    /// <summary>
    /// When 'start' is not found, index equals the count and reduces to 0, so the sequence is
    /// returned unshifted.
    /// </summary>
    public static IEnumerable<T> CircularShift<T>(this IEnumerable<T> collection, T start) {
      var index = 0;
      foreach (var element in collection) {
        if (element.Equals(start)) break;
        index++;
      }
      return CircularShift(collection, index);
    }

    #endregion

    #region Filling entries 

    // Fill all the entries of the 'array' with the same value of type T.
    #region

    public static void Populate<T>(this T[] array, T value) {
      for (var i = 0; i < array.Length; i++) array[i] = value;
    }
    public static void Populate<T>(this List<T> list, T value) {
      for (var i = 0; i < list.Count(); i++) list[i] = value;
    }
    public static void Populate<T>(this T[,] array2D, T value) {
      for (var i = 0; i < array2D.GetLength(0); i++) {
        for (var j = 0; j < array2D.GetLength(1); j++)
          array2D[i, j] = value;
      }
    }
    public static void Populate<U, T>(this Dictionary<U, List<T>> dictionary, T value) {
      foreach (var kvp in dictionary)
        dictionary[kvp.Key] = new List<T>() { value };
    }

    #endregion

    #endregion

    #region Removing entries.

    public static bool Remove<T>(this List<T> list, IEnumerable<T> itemsToRemove) {
      var ok = true;
      // Every item is tried; false tells that at least one was missing.
      foreach (var item in itemsToRemove) ok = list.Remove(item) && ok;
      return ok;
    }
    public static bool Remove<T, U>(this Dictionary<T, U> dictionary, IEnumerable<T> keysToRemove) {
      var ok = true;
      foreach (var key in keysToRemove) ok = dictionary.Remove(key) && ok;
      return ok;
    }

    #endregion

    #region Conversion between types.

    // Boolean to Numeric.
    public static int[,] ConvertToNumerics(bool[,] array2D) {
      var numbersArray = new int[array2D.GetLength(0), array2D.GetLength(1)];
      for (var i = 0; i < array2D.GetLength(0); i++) { 
        for (var j = 0; j < array2D.GetLength(1); j++) numbersArray[i, j] = Convert.ToInt32(array2D[i, j]);
      }
      return numbersArray;
    }
    // From Natural to Boolean
    public static bool[,] ConvertToBoolean(int[,] array2D) {
      var booleanArray = new bool[array2D.GetLength(0), array2D.GetLength(1)];
      for (var i = 0; i < array2D.GetLength(0); i++) { 
        for (var j = 0; j < array2D.GetLength(1); j++) booleanArray[i, j] = Convert.ToBoolean(array2D[i, j]);
      }
      return booleanArray;
    }

    #endregion

    #region Collection subdivision/concatenation

    // Enumerate all the possible pairs, without repetition,  of the of elements in the collection of type T.
    public static List<Tuple<T, T>> AllPairs<T>(this IEnumerable<T> set) {
      List<Tuple<T, T>> pairs = new List<Tuple<T, T>>();
      // ElementAt and Count inside the loops re-enumerate the set, so this is quadratic or worse
      // for lazy sequences; n items give n(n-1)/2 pairs.
      for (var i = 0; i < set.Count(); i++) {
        for (var j = i + 1; j < set.Count(); j++) {
          pairs.Add(new Tuple<T, T>(set.ElementAt(i), set.ElementAt(j)));
        }
      }
      return pairs;
    }

    // Collection concatenation of different types between the same collection type.
    public static IEnumerable<T> Concat<T>(this IEnumerable<T> e, T value) => e.Concat(new T[] { value });
    public static List<T> ConcatBelow<T>(this IEnumerable<T> collection1, IEnumerable<T> collection2) {
      var new_set = new List<T>();
      foreach (var element in collection1) new_set.Add(element);
      foreach (var element in collection2) new_set.Add(element);
      return new_set;
    }
    public static T[,] ConcatAside<T>(this IEnumerable<T> collection1, IEnumerable<T> collection2) {
      // Unequal lengths give an empty 0x0 array instead of throwing.
      if (collection1.Count() != collection2.Count()) return new T[0, 0];
      var new_set = new T[collection1.Count(), 2];
      var i = 0;
      foreach (var element in collection1) {
        new_set[i, 0] = element;
        i++;
      }
      i = 0;
      foreach (var element in collection2) {
        new_set[i, 1] = element;
        i++;
      }
      return new_set;
    }
    public static T[] Concat<T>(this T[] collection1, T[] collection2) {
      var new_set = new T[collection1.Length + collection2.Length];
      collection1.CopyTo(new_set, 0);
      collection2.CopyTo(new_set, collection1.Length);
      return new_set;
    }

    // Collection concatenation of different types between different collection types.
    public static List<T> Concat<T, U, V>(IEnumerable<U> collection1, IEnumerable<V> collection2) where U : T where V : T {
      var new_collection = new List<T>();
      foreach (T item in collection1) new_collection.Add(item);
      foreach (T item in collection2) new_collection.Add(item);
      return new_collection;
    }

    #endregion

    #region Collection conversion between different collection types

    // Unpacking of tuple with two components to two tuples with one component.
    public static Tuple<List<A>, List<B>> Unpack<A, B>(this IEnumerable<Tuple<A, B>> collection) {
      var collection1 = new List<A>();
      var collection2 = new List<B>();
      foreach (var item in collection) {
        collection1.Add(item.Item1);
        collection2.Add(item.Item2);
      }
      return Tuple.Create(collection1, collection2);
    }

    // Packing of two tuples with one component to one tuple with two components.
    public static List<Tuple<A, B>> Pack<A, B>(this Tuple<IEnumerable<A>, IEnumerable<B>> tuple) {
      var collection = new List<Tuple<A, B>>();
      // Stops at the shorter of the two sequences; surplus items of the longer one are dropped.
      using (var enu1 = tuple.Item1.GetEnumerator()) using (var enu2 = tuple.Item2.GetEnumerator()) while (enu1.MoveNext() && enu2.MoveNext()) {
          collection.Add(new Tuple<A, B>(enu1.Current, enu2.Current));
        }
      return collection;
    }

    // Convert a collection of elements T to a list of to-string representations of these elements.
    public static List<string> ToStrings<T>(this IEnumerable<T> collection) {
      var list = new List<string>(collection.Count());
      foreach (var item in collection) list.Add(item.ToString());
      return list;
    }

    #endregion

    #region Collection conversion between collections with previous type T and elements U
 
    // From a dictionary to a Jagged Array.
    public static U[][] ToJaggedArray<T, U>(this IDictionary<T, IEnumerable<U>> dictionary) {
      var final_size = dictionary.Count();
      var jagged = new U[final_size][];
      for (var i = 0; i < final_size; i++) {
        var set = dictionary.ElementAt(i).Value;
        jagged[i] = new U[set.Count()];
        for (var j = 0; j < set.Count(); j++) jagged[i][j] = set.ElementAt(j);
      }
      return jagged;
    }
    /// <summary>
    /// The List values are cast to IEnumerable so the general overload is chosen rather than this
    /// one again.
    /// </summary>
    public static U[][] ToJaggedArray<T, U>(this IDictionary<T, List<U>> dictionary) => ToJaggedArray(Cast<T, List<U>, IEnumerable<U>>(dictionary));

    // From a dictionary to an Array2D; Return 'null' if collections do not have the same size.
    public static U[,] ToArray2D<T, U>(this IDictionary<T, IEnumerable<U>> dictionary) {
      // First throws on an empty dictionary, so at least one entry is required.
      var columns = dictionary.Values.First().Count();
      // Every row must have the same length as the first; otherwise null is returned.
      foreach (var collection in dictionary.Values) if (collection.Count() != columns) return null;
      var rows = dictionary.Count();
      var array2D = new U[rows, columns];
      for (var i = 0; i < rows; i++) for (var j = 0; j < columns; j++) array2D[i, j] = dictionary.ElementAt(i).Value.ElementAt(j);
      return array2D;
    }
    public static U[,] ToArray2D<T, U>(this IDictionary<T, List<U>> dictionary) => ToArray2D(Cast<T, List<U>, IEnumerable<U>>(dictionary));

    // From a dictionary to a table of values.
    public static object[,] ToArray2D<T, U>(this IDictionary<T, U> dictionary) {
      var table = new object[dictionary.Count, 2];
      for (var i = 0; i < dictionary.Count; i++) {
        table[i, 0] = dictionary.Keys.ElementAt(i);
        table[i, 1] = dictionary.Values.ElementAt(i);
      }
      return table;
    }

    // From a tuple of collections to a table of values.
    public static object[,] ToArray2D<T, U>(this Tuple<IEnumerable<T>, IEnumerable<U>> lists) {
      // Rows follow Item1; a shorter Item2 throws from ElementAt.
      var size = lists.Item1.Count();
      var table = new object[size, 2];
      for (var i = 0; i < size; i++) {
        table[i, 0] = lists.Item1.ElementAt(i);
        table[i, 1] = lists.Item2.ElementAt(i);
      }
      return table;
    }

    #endregion
  }
}
