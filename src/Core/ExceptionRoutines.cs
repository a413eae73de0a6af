/*
 * Guard helpers that check arguments and throw ArgumentNullException or ArgumentException on the
 * first one that fails, so callers can validate several values in one call.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Libra.Core
{
  // Sintax for exception handling. 
  public static class ExceptionRoutines
  {
    #region Check for null args
    /// <summary>
    /// Besides each argument, looks one level into any enumerable argument and rejects a null
    /// element there; deeper nesting is not checked.
    /// </summary>
    public static void CheckForNullArg(params object[] args) {
      foreach (var arg in args) {
        if (arg == null) throw new ArgumentNullException("arg can't be null");
        if (arg is IEnumerable enu) foreach (var elem in enu) {
            if (elem == null) throw new ArgumentNullException("arg cannot have elements that are null");
          }
      }
    }
    #endregion

    #region Check for empty string
    /// <summary>
    /// Only the empty string is rejected; a null string passes this check.
    /// </summary>
    public static void CheckForEmptyString(params string[] args) {
      foreach (var arg in args) if (arg == "") throw new ArgumentNullException("arg can't be empty");
    }
    #endregion

    #region Check for zero coordinate
    public static void CheckForZeroCoord(params Coord3D[] args) {
      foreach (var arg in args) if (arg.IsZero()) throw new ArgumentException("arg can't be (0,0,0)");
    }
    public static void CheckForZeroCoord(params Coord2D[] args) {
      foreach (var arg in args) if (arg.IsZero()) throw new ArgumentException("arg can't be (0,0)");
    }
    #endregion

    #region Check for belonging to model
    /// <summary>
    /// Every element must satisfy model.Contains; the first one that does not stops the check.
    /// </summary>
    public static void CheckForBelonging(Model model, params Element[] args) {
      foreach (Element arg in args) if (!model.Contains(arg)) throw new ArgumentException("arg must belong to the model");
    }
    public static void CheckForBelonging(Model model, params List<Element>[] args) {
      foreach (var list in args) foreach (var element in list) if (!model.Contains(element)) throw new ArgumentException("e must belong to the model");
    }
    public static void CheckForBelonging(Model model, params int[] args) {
      foreach (var arg in args) if (!model.Contains(arg)) throw new ArgumentException("arg must belong to the model");
    }
    #endregion

    #region Check for type
    /// <summary>
    /// The loop casts each argument to Element, so an argument of another type throws
    /// InvalidCastException before the comparison; the comparison is exact, so a subclass of type
    /// fails.
    /// </summary>
    public static void CheckForType(Type type, params object[] args) {
      foreach (Element arg in args) if (arg.GetType() != type) throw new ArgumentException("arg must be of type type");
    }
    #endregion
  }
}
