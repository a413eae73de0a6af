using System;
using System.Collections.Generic;
using System.Linq;

namespace Libra.Core
{
  // Sintax for string output and string handling.
  // Reference: https://www.compart.com/en/unicode/
  public static class StringRoutines
  {
    public static char INVERSE = '\\';
    public static char INTER = '⋂'; // U+22C2
    public static char UNION = '⋃'; // U+22C3
    public static char VOID = '∅'; // U+2205
    public static char FULL = 'Ω'; // U+2126
    public static char MULTIPLICATION = '×'; // U+00D7
    public static char INFINITY = '∞'; // U+221E

    // Collection to string; Prints items names in 'zero level collections'.
    public static string ToDetailedString<T>(this IEnumerable<T> list) {
      var ans = list.Count() + " items: {";
      var isFirst = true;
      foreach (var item in list) {
        ans += (isFirst ? "" : ", ") + item.ToString();
        if (isFirst) isFirst = false;

      }
      ans += "}";
      return ans;
    }

    // Convert a number into an Alphabetic code.
    public static string ToAlphabetic(this int number) {
      var alphabetic = "";
      // Bijective base 26 starting at zero: 0 gives "A", 25 gives "Z", 26 gives "AA", 27 gives
      // "AB".
      var current = number + 1;
      while (current > 0) {
        var remainder = (current - 1) % 26;
        alphabetic = (char)('A' + remainder) + alphabetic;
        current = (current - 1) / 26;
      }
      return alphabetic;
    }

    // Convert a string into a Numeric code.
    public static int ToNumeric(this string text) {
      var number = 0;
      var chars = text.ToCharArray();
      for (var i = 0; i < chars.Length; i++) {
        // Plain base 26 with 'A' as zero, so "B" gives 1 and "BA" gives 26; this does not invert
        // ToAlphabetic for multi-letter codes ("AA" gives 0).
        var digit = (char.ToUpper(chars[chars.Length - i - 1]) - 'A');
        number += digit * AlgebraRoutines.Pow(26, i);
      }
      return number;
    }

    // Returns whether a string is composed of A-Z or a-z characters.
    public static bool IsAlphabetic(this string text) {
      var chars = text.ToUpper().ToCharArray();
      // The empty string returns true.
      for (var i = 0; i < chars.Length; i++) if (chars[i] < 'A' || chars[i] > 'Z') return false;
      return true;
    }

    // Summary string of a collection of elements.
    public static string ToSummaryString(this IEnumerable<Element> collection) {
      var ans = "";
      foreach (var e in collection) {
        ans += "'" + e.Name + "',";
      }
      // Trims the trailing comma; an empty collection gives "empty".
      ans = string.IsNullOrEmpty(ans) ? "empty" : ans.TrimEnd(ans[ans.Length - 1]);
      return ans;
    }
  }
}
