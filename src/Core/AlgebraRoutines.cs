/*
 * Extension helpers on double and int that wrap System.Math, round to a shared four-digit
 * precision for approximate comparisons, and clamp or snap values to ranges and multiples. The
 * Weight struct in Utility.cs relies on Round and AlmostEqual from here.
 */
using Rhino.Geometry;
using System;
using System.Linq;

namespace Libra.Core
{
    public static class AlgebraRoutines
    {
        // tolerance
        public static readonly int PrecisionFractionalDigits = 4;

        public static double Round(this double x)
        {
            return Math.Round(x, PrecisionFractionalDigits);
        }

        public static bool AlmostEqual(this double x, double y)
        {
            // Rounded values are compared, not their difference, so 1.00004 and 1.00006 round to 1
            // and 1.0001 and are unequal though only 0.00002 apart.
            return Round(x) == Round(y);
        }

        /// <summary>
        /// Maps value linearly from [fromMin, fromMax] onto [toMin, toMax].
        /// </summary>
        public static double RemapValue(this double value, double fromMin, double fromMax, double toMin, double toMax)
        {
            // There is no clamping and no guard: 5 on [0, 10] onto [100, 200] gives 150, 15 gives
            // 250, and equal fromMin and fromMax divide by zero.
            return toMin + (value - fromMin) * (toMax - toMin) / (fromMax - fromMin);
        }

        public static int Pow(this int value, int power)
        {
            // Multiplies power copies of value into a seed of 1, so 2.Pow(3) is 8 and power 0
            // gives 1; a negative power makes Enumerable.Repeat throw.
            return Enumerable.Repeat(value, power).Aggregate(1, (a, b) => a * b);
        }

        public static double Pow(this double value, double power)
        {
            return Math.Pow(value, power);
        }

        public static double Abs(this double x)
        {
            return Math.Abs(x);
        }

        public static int Abs(this int x)
        {
            return Math.Abs(x);
        }

        public static double Sqrt(this double x)
        {
            return Math.Sqrt(x);
        }

        public static double Sqrt(this int x)
        {
            return Math.Sqrt(x);
        }

        public static int Floor(this double x)
        {
            return (int)Math.Floor(x);
        }

        public static int Ceiling(this double x)
        {
            return (int)Math.Ceiling(x);
        }

        public static double ToRadians(this double x)
        {
            return (x * Math.PI) / 180;
        }

        public static double ToDegrees(this double x)
        {
            return (x * 180) / Math.PI;
        }

        public static double Crop(this double x, double bound1, double bound2)
        {
            // Bounds may come in either order: 12.Crop(10, 0) gives 10 and -1 gives 0.
            double lower = Math.Min(bound1, bound2);
            double upper = Math.Max(bound1, bound2);
            if (x < lower)
                return lower;
            else if (x > upper)
                return upper;
            else return x;
        }

        public static bool IsBoundedBy(this double x, double bound1, double bound2)
        {
            // Each difference is rounded before its sign test, so a value slightly outside a bound
            // still counts: 1.00004 with bounds 0 and 1 gives Round(-0.00004) = 0, which passes.
            return Round(Math.Min(bound1, bound2) - x) <= 0 && Round(Math.Max(bound1, bound2) - x) >= 0;
        }

        /// <summary>
        /// 7 to multiples of 5: remainder 2 &lt; 2.5, so the result is 5. 8 gives 10. The
        /// remainder is taken upward from the multiple below x, so -8 gives -10 and -7 gives -5.
        /// </summary>
        public static double ClosestMultipleOf(this double x, double multiplicand)
        {
            // C# % keeps the dividend's sign, so adding multiplicand and taking % again maps the
            // remainder into [0, multiplicand); an exact half goes up, 7.5 with 5 giving 10.
            double remainder = (x % multiplicand + multiplicand) % multiplicand;
            if (remainder < multiplicand / 2)
                return x - remainder;
            else return x + multiplicand - remainder;
        }

        public static double FloorMultipleOf(this double x, double multiplicand)
        {
            // Subtracts the signed remainder, which moves toward zero: -7 with 5 gives -5.
            return x - x % multiplicand;
        }

        /// <summary>
        /// Not an extension method. For an exact multiple it still adds one step: 10 with 5 gives
        /// 15, and -7 gives -5.
        /// </summary>
        public static double CeilingMultipleOf(double x, double multiplicand)
        {
            return x - (x % multiplicand + multiplicand) % multiplicand + multiplicand;
        }
    }
}
