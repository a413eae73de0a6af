/*
 * Holds three force magnitudes together with the rule that produced them: drawn at random within
 * [-bound, bound] from a supplied Random, or given directly by the caller. The seed and bound are
 * kept for reporting in ToString. The copy constructor duplicates the magnitude array but shares
 * the Random instance.
 */
using System;
namespace Libra.Core
{
    internal class ForceIndeterminacies
    {
        /// <summary>
        /// The parameterless constructor leaves this Undefined and force_magnitudes null.
        /// </summary>
        public ForceIndeterminaciesRule forceIndeterminaciesRule = ForceIndeterminaciesRule.Undefined;
        public double[] force_magnitudes;
        public int seedNumber;
        public double bound;
        public Random randomness;

        internal ForceIndeterminacies()
        {}
        /// <summary>
        /// The bound is drawn first, in [0, 100), and then the three magnitudes, so r is consumed
        /// in that order; seed is only recorded, and r is not stored in randomness.
        /// </summary>
        internal ForceIndeterminacies(Random r, int seed)
        {
            forceIndeterminaciesRule = ForceIndeterminaciesRule.Random;
            seedNumber = seed;
            bound = r.NextDouble() * 100;
            force_magnitudes = new double[]{
                TransformationHelper.RandomBoundedValue(r,-bound,bound),
                TransformationHelper.RandomBoundedValue(r,-bound,bound),
                TransformationHelper.RandomBoundedValue(r, -bound, bound)
            };
        }

        /// <summary>
        /// Same draws with a caller-given bound; here r is also kept in randomness.
        /// </summary>
        internal ForceIndeterminacies(Random r, int seed, double absolute_value)
        {
            forceIndeterminaciesRule = ForceIndeterminaciesRule.Random;
            seedNumber = seed;
            bound = absolute_value;
            this.randomness = r;
            force_magnitudes = new double[]{
                TransformationHelper.RandomBoundedValue(r, -bound,bound),
                TransformationHelper.RandomBoundedValue(r, -bound,bound),
                TransformationHelper.RandomBoundedValue(r, -bound,bound)
            };
        }

        /// <summary>
        /// seedNumber and bound stay 0 for user-defined magnitudes.
        /// </summary>
        internal ForceIndeterminacies(double f1, double f2, double f3)
        {
            forceIndeterminaciesRule = ForceIndeterminaciesRule.UserDefinedMagnitude;
            force_magnitudes = new double[] { f1, f2, f3 };
        }

        /// <summary>
        /// A new array keeps later edits to either object's magnitudes apart.
        /// </summary>
        internal ForceIndeterminacies(ForceIndeterminacies forceI_to_copy)
        {
            forceIndeterminaciesRule = forceI_to_copy.forceIndeterminaciesRule;
            force_magnitudes = new double[]{
                forceI_to_copy.force_magnitudes[0],
                 forceI_to_copy.force_magnitudes[1],
                  forceI_to_copy.force_magnitudes[2]
            };
            seedNumber = forceI_to_copy.seedNumber;
            bound = forceI_to_copy.bound;
            randomness = forceI_to_copy.randomness;
        }

        /// <summary>
        /// Example: rule Random, magnitudes 1, -2 and 3, seed 7 and bound 50 give the text Random
        /// [1,-2,3] seed number: 7 domain: [-50,50].
        /// </summary>
        public override string ToString()
        {
            string str = " [" + force_magnitudes[0] + "," + force_magnitudes[1] + "," + force_magnitudes[2] + "]";
            if (forceIndeterminaciesRule == ForceIndeterminaciesRule.Random)
            {
                str += " seed number: " + seedNumber + " domain: [" + (bound * -1) + "," + bound + "]";
            }
            else if (forceIndeterminaciesRule == ForceIndeterminaciesRule.UserDefinedMagnitude)
            {}
            return forceIndeterminaciesRule.ToString() + str ;
        }
    }
}
