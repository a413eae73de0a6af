/*
 * Groups one, two or three Force objects, with their anchor nodes, a shared design domain and a
 * topological configuration, into a named set, and orders such sets. The set type follows from the
 * constructor used, and Name is built from the force Ids plus a configuration label.
 * ForceSetComparer orders sets of the same type by the Id of Force1, then Force2, then Force3.
 * FlipBinomial builds a reversed copy of a two-force set.
 */
using System;
using System.Collections.Generic;
using static Libra.Core.CompGeometry;
namespace Libra.Core
{
    /// <summary>
    /// Sets of different types, or of Undefined type, compare as 0, the same result as identical
    /// sets.
    /// </summary>
    public class ForceSetComparer : IComparer<ForceSet>
    {
        public int Compare(ForceSet x, ForceSet y)
        {
            // Monomial: the Id of Force1 alone decides.
            if (x.Type == ForceSetType.Monomial && y.Type == ForceSetType.Monomial)
            {
                if (x.Force1.Id < y.Force1.Id)
                {
                    return -1;
                }

                if (x.Force1.Id > y.Force1.Id)
                {
                    return 1;
                }
            }
            else if (x.Type == ForceSetType.Binomial && y.Type == ForceSetType.Binomial)
            {
                // Binomial: the Id of Force1 first, with Force2 as tie-breaker. Example: (1,2)
                // against (1,5) gives -1; (3,1) against (2,9) gives 1.
                if (x.Force1.Id == y.Force1.Id)
                {
                    if (x.Force2.Id < y.Force2.Id)
                    {
                        return -1;
                    }

                    if (x.Force2.Id > y.Force2.Id)
                    {
                        return 1;
                    }
                }
                else
                {
                    if (x.Force1.Id < y.Force1.Id)
                    {
                        return -1;
                    }

                    if (x.Force1.Id > y.Force1.Id)
                    {
                        return 1;
                    }
                }
            }
            else if (x.Type == ForceSetType.Trinomial && y.Type == ForceSetType.Trinomial)
            {
                // Trinomial: lexicographic over the three Ids; (4,2,9) against (4,2,3) gives 1.
                if (x.Force1.Id == y.Force1.Id)
                {
                    if (x.Force2.Id == y.Force2.Id)
                    {
                        if (x.Force3.Id < y.Force3.Id)
                        {
                            return -1;
                        }

                        if (x.Force3.Id > y.Force3.Id)
                        {
                            return 1;
                        }
                    }
                    else
                    {
                        if (x.Force2.Id < y.Force2.Id)
                        {
                            return -1;
                        }

                        if (x.Force2.Id > y.Force2.Id)
                        {
                            return 1;
                        }
                    }
                }
                else
                {
                    if (x.Force1.Id < y.Force1.Id)
                    {
                        return -1;
                    }

                    if (x.Force1.Id > y.Force1.Id)
                    {
                        return 1;
                    }
                }
            }
            return 0;
        }
    }

    public class ForceSet
    {
        public readonly string Name;
        public readonly ForceSetType Type= ForceSetType.Undefined;
        internal TopologicalConfiguration Configuration = TopologicalConfiguration.Undefined;
        /// <summary>
        /// Each instance draws from a new Random seeded with 0, so every instance starts from the
        /// same seed; only the copy constructor carries over another set's value.
        /// </summary>
        internal double N1 = TransformationHelper.RandomDoubleNumber(new Random(0));
        public readonly Force Force1;
        public readonly Force Force2;
        public readonly Force Force3;
        public readonly RealNumericNode Point1;
        public readonly RealNumericNode Point2;
        public readonly RealNumericNode Point3;
        public readonly Domain DesignDomain;
        /// <summary>
        /// No constructor sets this except the copy constructor, which shares the source's
        /// reference.
        /// </summary>
        internal Domain EntropyRateDomain;

        static internal readonly double Tolerance = CompGeometry.Tolerance;

        /// <summary>
        /// Leaves Force1 null and Type Undefined, which is the state IsNull detects.
        /// </summary>
        public ForceSet()
        {}

        /// <summary>
        /// Shallow copy: forces, anchor nodes and domains are the same objects as in the source.
        /// </summary>
        public ForceSet(ForceSet forceset_to_copy)
        {
            this.Name = forceset_to_copy.Name;
            this.Type = forceset_to_copy.Type;
            this.Configuration = forceset_to_copy.Configuration;
            this.N1 = forceset_to_copy.N1;
            this.Force1 = forceset_to_copy.Force1;
            this.Force2 = forceset_to_copy.Force2;
            this.Force3 = forceset_to_copy.Force3;
            this.Point1 = forceset_to_copy.Point1;
            this.Point2 = forceset_to_copy.Point2;
            this.Point3 = forceset_to_copy.Point3;
            this.DesignDomain = forceset_to_copy.DesignDomain;
            this.EntropyRateDomain = forceset_to_copy.EntropyRateDomain;
        }

        /// <summary>
        /// A single force is always tagged Inbetween, and its Name is just the force Id.
        /// </summary>
        public ForceSet(Force f1, Domain designdomain)
        {
            this.Type = ForceSetType.Monomial;
            this.Configuration = TopologicalConfiguration.Inbetween;
            this.Force1 = f1;
            this.Point1 = this.Force1.Anchor;
            this.Point2 = null;
            this.Point3 = null;
            this.Force2 = null;
            this.Force3 = null;
            this.DesignDomain = designdomain;
            this.EntropyRateDomain = null;
            this.Name = f1.Id.ToString();
        }
        /// <summary>
        /// Inbetween and Central share the label [Inbetween/Central]; any other configuration
        /// leaves Name null. Example: Ids 3 and 7 with Peripheral give 3-7 [Peripheral].
        /// </summary>
        public ForceSet(Force f1, Force f2, Domain designdomain, TopologicalConfiguration config)
        {
            this.Type = ForceSetType.Binomial;
            this.Configuration = config;
            this.Force1 = f1;
            this.Force2 = f2;
            this.Point1 = this.Force1.Anchor;
            this.Point2 = this.Force2.Anchor;
            this.Point3 = null;
            this.Force3 = null;
            this.DesignDomain = designdomain;
            this.EntropyRateDomain = null;
            if (Configuration == TopologicalConfiguration.Inbetween)
            {
                this.Name = f1.Id.ToString() + "-" + f2.Id.ToString() + " [Inbetween/Central]";
            }
            else if (Configuration == TopologicalConfiguration.Peripheral)
            {
                this.Name = f1.Id.ToString() + "-" + f2.Id.ToString() + " [Peripheral]";
            }
            else if (Configuration == TopologicalConfiguration.Central)
            { 
                this.Name = f1.Id.ToString() + "-" + f2.Id.ToString() + " [Inbetween/Central]";
            }
            else if (Configuration == TopologicalConfiguration.AlignedForces)
            {
                this.Name = f1.Id.ToString() + "-" + f2.Id.ToString() + " [AlignedForces]";
            }
        }
        /// <summary>
        /// Labels exist only for Inbetween, Central and Peripheral; AlignedForces or any other
        /// value leaves Name null.
        /// </summary>
        public ForceSet(Force f1, Force f2, Force f3, Domain designdomain,TopologicalConfiguration config)
        {
            this.Type = ForceSetType.Trinomial;
            this.Configuration = config;
            this.Force1 = f1;
            this.Force2 = f2;
            this.Force3 = f3;
            this.Point1 = this.Force1.Anchor;
            this.Point2 = this.Force2.Anchor;
            this.Point3 = this.Force3.Anchor;
            this.DesignDomain = designdomain;
            this.EntropyRateDomain = null;
            if (Configuration == TopologicalConfiguration.Inbetween)
            {
                this.Name = f1.Id.ToString() + "-" + f2.Id.ToString() + "-" + f3.Id.ToString() + " [Inbetween]";
            }
            else if (Configuration == TopologicalConfiguration.Central)
            {
                this.Name = f1.Id.ToString() + "-" + f2.Id.ToString() + "-" + f3.Id.ToString() + " [Central]";
            }
            else if(Configuration == TopologicalConfiguration.Peripheral)
            {
                this.Name = f1.Id.ToString() + "-" + f2.Id.ToString() + "-" + f3.Id.ToString() + " [Peripheral]";
            }
        }

        // special utility method
        // should be use with caution!
        internal bool IsNull()
        {
            // Only Force1 is checked.
            if (this.Force1 == null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds a new binomial with the forces swapped, so Point1, Point2 and the Id order in
        /// Name swap too (3-7 becomes 7-3); configuration and domain are kept, EntropyRateDomain
        /// becomes null and N1 comes from the field initializer. Sets of other types are returned
        /// as the same instance.
        /// </summary>
        internal static ForceSet FlipBinomial(ForceSet forceset)
        {
            if (forceset.Type == ForceSetType.Binomial)
            {
                return new ForceSet(forceset.Force2, forceset.Force1, forceset.DesignDomain,forceset.Configuration);
            }
            return forceset;
        }

        public override string ToString()
        {
            // Null for sets whose configuration has no label in their constructor.
            return Name;
        }
    }
}
