using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper;

using MathNet.Numerics.LinearAlgebra;
using Rhino.Geometry;
using GalapagosComponents;
using Grasshopper.Kernel.Data;

namespace Libra.Core
{
    /// <summary>
    /// Provides selection rules to pick suitable elements of force sets depending on the enumeration type and the topological
    /// configuration, that is also included in enumerations.
    /// </summary>
    static class RuleForceSelection
    {
        /// <summary>
        /// Select the forces using a random rule. The result depends on a random seed interger.
        /// </summary>
        /// <param name="tempForces">Temporary list of forces.</param>
        /// <param name="forceSetType">Enumerated type of force set.</param>
        /// <param name="config">Topological configuration of forces.</param>
        /// <param name="designdomain">Design domain of forces.</param>
        /// <param name="seed">Random seed interger number.</param>
        /// <returns>A selected <see cref="ForceSet"/>.</returns>
        internal static List<ForceSet> Random(List<Force> tempForces, ForceSetType forceSetType, TopologicalConfiguration config,
                            Domain designdomain, int seed)
        {
            // Each rule dispatches on set size first and then on configuration. Any combination
            // not matched below falls through to an empty list rather than throwing.
            if (forceSetType == ForceSetType.Monomial)
            {
                // Monomials have no configuration, so config is ignored here. The seed alone fixes
                // the order, so the same seed and the same forces always give the same ranking.
                return RandomMonomial(tempForces, designdomain, seed);
            }
            else if (forceSetType == ForceSetType.Binomial)
            {
                if (config == TopologicalConfiguration.Inbetween)
                {
                    // Inbetween and Central binomials share one generator, so both configurations
                    // yield the same candidate list here.
                    return RandomBinomial_InbetweenCentral(tempForces, designdomain, seed);
                }
                else if (config == TopologicalConfiguration.Peripheral)
                {
                    return RandomBinomial_Peripheral(tempForces, designdomain, seed);
                }
                else if (config == TopologicalConfiguration.Central)
                {
                    return RandomBinomial_InbetweenCentral(tempForces, designdomain, seed);
                }
            }
            else if (forceSetType == ForceSetType.Trinomial)
            {
                // On planar domains each trinomial helper falls back to the matching binomial
                // list, so a Trinomial request can still return two-load sets.
                if (config == TopologicalConfiguration.Inbetween)
                {
                    return RandomTrinomial_Inbetween(tempForces, designdomain, seed);
                }
                else if (config == TopologicalConfiguration.Peripheral)
                {
                    return RandomTrinomial_Peripheral(tempForces, designdomain, seed);
                }
                else if (config == TopologicalConfiguration.Central)
                {
                    return RandomTrinomial_Central(tempForces, designdomain, seed);
                }
            }

            // Reached for an unhandled enum value. Callers get an empty list and must treat it as
            // "no candidate".
            return new List<ForceSet>();
        }

        /// <summary>
        /// Select the forces according to their magnitudes, prioritizing the lowest values.
        /// </summary>
        /// <param name="tempForces">Temporary list of forces.</param>
        /// <param name="forceSetType">Enumerated type of force set.</param>
        /// <param name="config">Topological configuration of forces.</param>
        /// <param name="designdomain">Design domain of forces.</param>
        /// <returns>A selected <see cref="ForceSet"/>.</returns>
        internal static List<ForceSet> MinMagnitude(List<Force> tempForces, ForceSetType forceSetType,
                            TopologicalConfiguration config, Domain designdomain)
        {

            // The result is sorted ascending, so the smallest load comes first.
            if (forceSetType == ForceSetType.Monomial)
            {
                return MinMagnitudeMonomial(tempForces, designdomain);
            }
            else if (forceSetType == ForceSetType.Binomial)
            {
                if (config == TopologicalConfiguration.Inbetween)
                {
                    // Inbetween and Central share the same binomial candidates, so only the sort
                    // key distinguishes the two rules.
                    return MinMagnitudeBinomial_InbetweenCentral(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Peripheral)
                {
                    return MinMagnitudeBinomial_Peripheral(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Central)
                {
                    return MinMagnitudeBinomial_InbetweenCentral(tempForces, designdomain);
                }
            }
            else if (forceSetType == ForceSetType.Trinomial)
            {
                if (config == TopologicalConfiguration.Inbetween)
                {
                    return MinMagnitudeTrinomial_Inbetween(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Peripheral)
                {
                    return MinMagnitudeTrinomial_Peripheral(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Central)
                {
                    return MinMagnitudeTrinomial_Central(tempForces, designdomain);
                }
            }

            return new List<ForceSet>();
        }

        /// <summary>
        /// Select the forces according to their magnitudes, prioritizing the highest values.
        /// </summary>
        /// <param name="tempForces">Temporary list of forces.</param>
        /// <param name="forceSetType">Enumerated type of force set.</param>
        /// <param name="config">Topological configuration of forces.</param>
        /// <param name="designdomain">Design domain of forces.</param>
        /// <returns>A selected <see cref="ForceSet"/>.</returns>
        internal static List<ForceSet> MaxMagnitude(List<Force> tempForces, ForceSetType forceSetType,
                            TopologicalConfiguration config, Domain designdomain)
        {
            // Same candidates as MinMagnitude, reversed afterwards. Ties that the comparer broke
            // in ascending order therefore appear in the opposite order here.
            if (forceSetType == ForceSetType.Monomial)
            {
                return MaxMagnitudeMonomial(tempForces, designdomain);
            }
            else if (forceSetType == ForceSetType.Binomial)
            {
                if (config == TopologicalConfiguration.Inbetween)
                {
                    return MaxMagnitudeBinomial_InbetweenCentral(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Peripheral)
                {
                    return MaxMagnitudeBinomial_Peripheral(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Central)
                {
                    return MaxMagnitudeBinomial_InbetweenCentral(tempForces, designdomain);
                }
            }
            else if (forceSetType == ForceSetType.Trinomial)
            {
                if (config == TopologicalConfiguration.Inbetween)
                {
                    return MaxMagnitudeTrinomial_Inbetween(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Peripheral)
                {
                    return MaxMagnitudeTrinomial_Peripheral(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Central)
                {
                    return MaxMagnitudeTrinomial_Central(tempForces, designdomain);
                }
            }

            return new List<ForceSet>();
        }

        /// <summary>
        /// Select the forces according to their label number, prioritizing the lowest values.
        /// </summary>
        /// <param name="tempForces">Temporary list of forces.</param>
        /// <param name="forceSetType">Enumerated type of force set.</param>
        /// <param name="config">Topological configuration of forces.</param>
        /// <param name="designdomain">Design domain of forces.</param>
        /// <returns>A selected <see cref="ForceSet"/>.</returns>
        internal static List<ForceSet> Oldest(List<Force> tempForces, ForceSetType forceSetType,
                            TopologicalConfiguration config, Domain designdomain)
        {
            // Sorting uses Force.Id, so "oldest" holds only while ids grow with creation order.
            if (forceSetType == ForceSetType.Monomial)
            {
                return OldestMonomial(tempForces, designdomain);
            }
            else if (forceSetType == ForceSetType.Binomial)
            {
                if (config == TopologicalConfiguration.Inbetween)
                {
                    return OldestBinomial_InbetweenCentral(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Peripheral)
                {
                    return OldestBinomial_Peripheral(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Central)
                {
                    return OldestBinomial_InbetweenCentral(tempForces, designdomain);
                }
            }
            else if (forceSetType == ForceSetType.Trinomial)
            {
                if (config == TopologicalConfiguration.Inbetween)
                {
                    return OldestTrinomial_Inbetween(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Peripheral)
                {
                    return OldestTrinomial_Peripheral(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Central)
                {
                    return OldestTrinomial_Central(tempForces, designdomain);
                }
            }

            return new List<ForceSet>();
        }

        /// <summary>
        /// Select the forces according to their label number, prioritizing the highest values.
        /// </summary>
        /// <param name="tempForces">Temporary list of forces.</param>
        /// <param name="forceSetType">Enumerated type of force set.</param>
        /// <param name="config">Topological configuration of forces.</param>
        /// <param name="designdomain">Design domain of forces.</param>
        /// <returns>A selected <see cref="ForceSet"/>.</returns>
        internal static List<ForceSet> Newest(List<Force> tempForces, ForceSetType forceSetType,
                            TopologicalConfiguration config, Domain designdomain)
        {
            // Sorting is by descending Id, the exact reverse of the Oldest ordering.
            if (forceSetType == ForceSetType.Monomial)
            {
                return NewestMonomial(tempForces, designdomain);
            }
            else if (forceSetType == ForceSetType.Binomial)
            {
                if (config == TopologicalConfiguration.Inbetween)
                {
                    return NewestBinomial_InbetweenCentral(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Peripheral)
                {
                    return NewestBinomial_Peripheral(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Central)
                {
                    return NewestBinomial_InbetweenCentral(tempForces, designdomain);
                }
            }
            else if (forceSetType == ForceSetType.Trinomial)
            {
                if (config == TopologicalConfiguration.Inbetween)
                {
                    return NewestTrinomial_Inbetween(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Peripheral)
                {
                    return NewestTrinomial_Peripheral(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Central)
                {
                    return NewestTrinomial_Central(tempForces, designdomain);
                }
            }

            return new List<ForceSet>();
        }

        /// <summary>
        /// Select the forces according to their proximity, prioritizing the lowest values.
        /// </summary>
        /// <param name="tempForces">Temporary list of forces.</param>
        /// <param name="forceSetType">Enumerated type of force set.</param>
        /// <param name="config">Topological configuration of forces.</param>
        /// <param name="designdomain">Design domain of forces.</param>
        /// <returns>A selected <see cref="ForceSet"/>.</returns>
        internal static List<ForceSet> Closest(List<Force> tempForces, ForceSetType forceSetType,
                            TopologicalConfiguration config, Domain designdomain)
        {
            // The monomial branch ranks by Id. The proximity score only exists for sets of two or
            // more anchors, so a single load has no spacing to compare.
            if (forceSetType == ForceSetType.Monomial)
            {
                return OldestMonomial(tempForces, designdomain);
            }
            else if (forceSetType == ForceSetType.Binomial)
            {
                if (config == TopologicalConfiguration.Inbetween)
                {
                    // Binomials are scored by the distance between their two anchors, smallest
                    // spacing first.
                    return ClosestBinomial_InbetweenCentral(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Peripheral)
                {
                    return ClosestBinomial_Peripheral(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Central)
                {
                    return ClosestBinomial_InbetweenCentral(tempForces, designdomain);
                }
            }
            else if (forceSetType == ForceSetType.Trinomial)
            {
                if (config == TopologicalConfiguration.Inbetween)
                {
                    // Spatial trinomials are scored by the area of the anchor triangle, not by a
                    // distance.
                    return ClosestTrinomial_Inbetween(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Peripheral)
                {
                    return ClosestTrinomial_Peripheral(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Central)
                {
                    return ClosestTrinomial_Central(tempForces, designdomain);
                }
            }

            return new List<ForceSet>();
        }

        /// <summary>
        /// Select the forces according to their proximity, prioritizing the highest values.
        /// </summary>
        /// <param name="tempForces">Temporary list of forces.</param>
        /// <param name="forceSetType">Enumerated type of force set.</param>
        /// <param name="config">Topological configuration of forces.</param>
        /// <param name="designdomain">Design domain of forces.</param>
        /// <returns>A selected <see cref="ForceSet"/>.</returns>
        internal static List<ForceSet> Furthest(List<Force> tempForces, ForceSetType forceSetType,
                            TopologicalConfiguration config, Domain designdomain)
        {
            // As in Closest, a monomial has no spacing, so this branch uses the descending Id
            // order instead.
            if (forceSetType == ForceSetType.Monomial)
            {
                return NewestMonomial(tempForces, designdomain);
            }
            else if (forceSetType == ForceSetType.Binomial)
            {
                if (config == TopologicalConfiguration.Inbetween)
                {
                    // Proximity sorted ascending, then reversed, so the widest spacing comes
                    // first.
                    return FurthestBinomial_InbetweenCentral(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Peripheral)
                {
                    return FurthestBinomial_Peripheral(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Central)
                {
                    return FurthestBinomial_InbetweenCentral(tempForces, designdomain);
                }
            }
            else if (forceSetType == ForceSetType.Trinomial)
            {
                if (config == TopologicalConfiguration.Inbetween)
                {
                    return FurthestTrinomial_Inbetween(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Peripheral)
                {
                    return FurthestTrinomial_Peripheral(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Central)
                {
                    return FurthestTrinomial_Central(tempForces, designdomain);
                }
            }

            return new List<ForceSet>();
        }

        /// <summary>
        /// Select the forces according to their distance to the centroid of the design domain.
        /// Prioritizes the lowest values.
        /// </summary>
        /// <param name="tempForces">Temporary list of forces.</param>
        /// <param name="forceSetType">Enumerated type of force set.</param>
        /// <param name="config">Topological configuration of forces.</param>
        /// <param name="designdomain">Design domain of forces.</param>
        /// <returns>A selected <see cref="ForceSet"/>.</returns>
        internal static List<ForceSet> ClosestCentroid(List<Force> tempForces, ForceSetType forceSetType,
                            TopologicalConfiguration config, Domain designdomain)
        {
            // The reference point is the domain centroid. For binomials and trinomials the score
            // is a polygon area that includes this point, not a point distance.
            if (forceSetType == ForceSetType.Monomial)
            {
                return ClosestCentroidMonomial(tempForces, designdomain);
            }
            else if (forceSetType == ForceSetType.Binomial)
            {
                if (config == TopologicalConfiguration.Inbetween)
                {
                    // A pair whose anchors are collinear with the centroid gives an area below
                    // tolerance and is dropped from the result.
                    return ClosestCentroidBinomial_InbetweenCentral(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Peripheral)
                {
                    return ClosestCentroidBinomial_Peripheral(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Central)
                {
                    return ClosestCentroidBinomial_InbetweenCentral(tempForces, designdomain);
                }
            }
            else if (forceSetType == ForceSetType.Trinomial)
            {
                if (config == TopologicalConfiguration.Inbetween)
                {
                    return ClosestCentroidTrinomial_Inbetween(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Peripheral)
                {
                    return ClosestCentroidTrinomial_Peripheral(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Central)
                {
                    return ClosestCentroidTrinomial_Central(tempForces, designdomain);
                }
            }

            return new List<ForceSet>();
        }

        /// <summary>
        /// Select the forces according to their distance to the centroid of the design domain.
        /// Prioritizes the highest values.
        /// </summary>
        /// <param name="tempForces">Temporary list of forces.</param>
        /// <param name="forceSetType">Enumerated type of force set.</param>
        /// <param name="config">Topological configuration of forces.</param>
        /// <param name="designdomain">Design domain of forces.</param>
        /// <returns>A selected <see cref="ForceSet"/>.</returns>
        internal static List<ForceSet> FurthestCentroid(List<Force> tempForces, ForceSetType forceSetType,
                            TopologicalConfiguration config, Domain designdomain)
        {
            // Ascending centroid scores, reversed. Sets dropped for near-zero area stay dropped,
            // so this list can be shorter than the candidate list.
            if (forceSetType == ForceSetType.Monomial) 
            {
                return FurthestCentroidMonomial(tempForces, designdomain);
            }
            else if (forceSetType == ForceSetType.Binomial)
            {
                if (config == TopologicalConfiguration.Inbetween)
                {
                    return FurthestCentroidBinomial_InbetweenCentral(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Peripheral)
                {
                    return FurthestCentroidBinomial_Peripheral(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Central)
                {
                    return FurthestCentroidBinomial_InbetweenCentral(tempForces, designdomain);
                }
            }
            else if (forceSetType == ForceSetType.Trinomial)
            {
                if (config == TopologicalConfiguration.Inbetween)
                {
                    return FurthestCentroidTrinomial_Inbetween(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Peripheral)
                {
                    return FurthestCentroidTrinomial_Peripheral(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Central)
                {
                    return FurthestCentroidTrinomial_Central(tempForces, designdomain);
                }
            }

            return new List<ForceSet>();
        }

        /// <summary>
        /// Select the forces according to their distance to the centroid of the force set anchor points.
        /// Prioritizes the lowest values.
        /// </summary>
        /// <param name="tempForces">Temporary list of forces.</param>
        /// <param name="forceSetType">Enumerated type of force set.</param>
        /// <param name="config">Topological configuration of forces.</param>
        /// <param name="designdomain">Design domain of forces.</param>
        /// <returns>A selected <see cref="ForceSet"/>.</returns>
        internal static List<ForceSet> ClosestPtCloud(List<Force> tempForces, ForceSetType forceSetType,
                            TopologicalConfiguration config, Domain designdomain)
        {
            // The reference point is recomputed from all of tempForces on every call, so adding or
            // removing a force shifts every score.
            if (forceSetType == ForceSetType.Monomial)
            {
                return ClosestPtCloudMonomial(tempForces, designdomain);
            }
            else if (forceSetType == ForceSetType.Binomial)
            { 
                if (config == TopologicalConfiguration.Inbetween)
                {
                    // Inbetween and Central again share one candidate generator.
                    return ClosestPtCloudBinomial_InbetweenCentral(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Peripheral)
                {
                    return ClosestPtCloudBinomial_Peripheral(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Central)
                {
                    return ClosestPtCloudBinomial_InbetweenCentral(tempForces, designdomain);
                }
            }
            else if (forceSetType == ForceSetType.Trinomial)
            {
                if (config == TopologicalConfiguration.Inbetween)
                {
                    return ClosestPtCloudTrinomial_Inbetween(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Peripheral)
                {
                    return ClosestPtCloudTrinomial_Peripheral(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Central)
                {
                    return ClosestPtCloudTrinomial_Central(tempForces, designdomain);
                }
            }

            return new List<ForceSet>();
        }

        /// <summary>
        /// Select the forces according to their distance to the centroid of the force set anchor points.
        /// Prioritizes the highest values.
        /// </summary>
        /// <param name="tempForces">Temporary list of forces.</param>
        /// <param name="forceSetType">Enumerated type of force set.</param>
        /// <param name="config">Topological configuration of forces.</param>
        /// <param name="designdomain">Design domain of forces.</param>
        /// <returns>A selected <see cref="ForceSet"/>.</returns>
        internal static List<ForceSet> FurthestPtCloud(List<Force> tempForces, ForceSetType forceSetType,
                            TopologicalConfiguration config, Domain designdomain)
        {
            // Descending version of ClosestPtCloud, with the same reference point and the same
            // dropped degenerate sets.
            if (forceSetType == ForceSetType.Monomial)
            {
                return FurthestPtCloudMonomial(tempForces, designdomain);
            }
            else if (forceSetType == ForceSetType.Binomial)
            {
                if (config == TopologicalConfiguration.Inbetween)
                {
                    return FurthestPtCloudBinomial_InbetweenCentral(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Peripheral)
                {
                    return FurthestPtCloudBinomial_Peripheral(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Central)
                {
                    return FurthestPtCloudBinomial_InbetweenCentral(tempForces, designdomain);
                }
            }
            else if (forceSetType == ForceSetType.Trinomial)
            {
                if (config == TopologicalConfiguration.Inbetween)
                {
                    return FurthestPtCloudTrinomial_Inbetween(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Peripheral)
                {
                    return FurthestPtCloudTrinomial_Peripheral(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Central)
                {
                    return FurthestPtCloudTrinomial_Central(tempForces, designdomain);
                }
            }

            return new List<ForceSet>();
        }

        /// <summary>
        /// Select the forces according to their distance to the boundary polyline of the design domain.
        /// Prioritizes the lowest values.
        /// </summary>
        /// <param name="tempForces">Temporary list of forces.</param>
        /// <param name="forceSetType">Enumerated type of force set.</param>
        /// <param name="config">Topological configuration of forces.</param>
        /// <param name="designdomain">Design domain of forces.</param>
        /// <returns>A selected <see cref="ForceSet"/>.</returns>
        internal static List<ForceSet> ClosestBoundary(List<Force> tempForces, ForceSetType forceSetType,
                            TopologicalConfiguration config, Domain designdomain)
        {
            // For sets of several loads, the ranking is lexicographic by each anchor's distance to
            // the boundary, first anchor first.
            if (forceSetType == ForceSetType.Monomial)
            {
                return ClosestBoundaryMonomial(tempForces, designdomain);
            }
            else if (forceSetType == ForceSetType.Binomial)
            {
                if (config == TopologicalConfiguration.Inbetween)
                {
                    // Because the first point dominates the comparison, an ordered pair (a,b) and
                    // its reverse (b,a) can land far apart in the ranking.
                    return ClosestBoundaryBinomial_InbetweenCentral(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Peripheral)
                {
                    return ClosestBoundaryBinomial_Peripheral(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Central)
                {
                    return ClosestBoundaryBinomial_InbetweenCentral(tempForces, designdomain);
                }
            }
            else if (forceSetType == ForceSetType.Trinomial)
            {
                if (config == TopologicalConfiguration.Inbetween)
                {
                    return ClosestBoundaryTrinomial_Inbetween(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Peripheral)
                {
                    return ClosestBoundaryTrinomial_Peripheral(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Central)
                {
                    return ClosestBoundaryTrinomial_Central(tempForces, designdomain);
                }
            }

            return new List<ForceSet>();
        }

        /// <summary>
        /// Select the forces according to their distance to the boundary polyline of the design domain.
        /// Prioritizes the highest values.
        /// </summary>
        /// <param name="tempForces">Temporary list of forces.</param>
        /// <param name="forceSetType">Enumerated type of force set.</param>
        /// <param name="config">Topological configuration of forces.</param>
        /// <param name="designdomain">Design domain of forces.</param>
        /// <returns>A selected <see cref="ForceSet"/>.</returns>
        internal static List<ForceSet> FurthestBoundary(List<Force> tempForces, ForceSetType forceSetType,
                            TopologicalConfiguration config, Domain designdomain)
        {
            // The list is reversed, so the set whose first anchor lies furthest from the boundary
            // leads.
            if (forceSetType == ForceSetType.Monomial)
            {
                return FurthestBoundaryMonomial(tempForces, designdomain);
            }
            else if (forceSetType == ForceSetType.Binomial)
            {
                if (config == TopologicalConfiguration.Inbetween)
                {
                    return FurthestBoundaryBinomial_InbetweenCentral(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Peripheral)
                {
                    return FurthestBoundaryBinomial_Peripheral(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Central)
                {
                    return FurthestBoundaryBinomial_InbetweenCentral(tempForces, designdomain);
                }
            }
            else if (forceSetType == ForceSetType.Trinomial)
            {
                if (config == TopologicalConfiguration.Inbetween)
                {
                    return FurthestBoundaryTrinomial_Inbetween(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Peripheral)
                {
                    return FurthestBoundaryTrinomial_Peripheral(tempForces, designdomain);
                }
                else if (config == TopologicalConfiguration.Central)
                {
                    return FurthestBoundaryTrinomial_Central(tempForces, designdomain);
                }
            }

            return new List<ForceSet>();
        }

        /// <summary>
        /// Ranks candidates by the area-based score against a caller-given point instead of a
        /// domain-derived one.
        /// </summary>
        internal static List<ForceSet> CustomForceSelectionRule(List<Force> tempForces, Domain designdomain,
                                            ForceSetType type, TopologicalConfiguration config, Point3d refPoint)
        {
            if (type == ForceSetType.Monomial)
            {
                // A single anchor is scored by its rounded distance to refPoint.
                return DistancesTo(Monomials(tempForces, designdomain), designdomain, refPoint);
            }
            else if (type == ForceSetType.Binomial)
            {
                // Inbetween and Central binomials are ranked together, because one generator
                // produces both.
                if (config == TopologicalConfiguration.Inbetween || config == TopologicalConfiguration.Central)
                {
                    return DistancesTo(Binomials_InbetweenCentral(tempForces, designdomain), designdomain, refPoint);
                }
                else if (config == TopologicalConfiguration.Peripheral)
                {
                    // Peripheral binomials have no custom rule and throw here.
                    throw new NotImplementedException();
                }
            }

            // Planar domains skip the trinomial branch entirely and fall through to the empty
            // list.
            if (!designdomain.isPlanar)
            {
                if (type == ForceSetType.Trinomial)
                {
                    if (config == TopologicalConfiguration.Inbetween)
                    {
                        return DistancesTo(Trinomials_Inbetween(tempForces, designdomain), designdomain, refPoint);
                    }
                    else if (config == TopologicalConfiguration.Central)
                    {
                        // Only Inbetween trinomials support a custom reference point. Central
                        // throws here.
                        throw new NotImplementedException();
                    }
                    else if (config == TopologicalConfiguration.Peripheral)
                    {
                        // Peripheral trinomials throw as well.
                        throw new NotImplementedException();
                    }
                }
            }

            // Reached for any planar trinomial request and for any unhandled type.
            return new List<ForceSet>();
        }

        // HELPERS ***************************************************************************//

        internal static bool ForceSetSatisfiesConstrLengths(ForceSet forceSets, NodePlacement input)
        {
            // A single load has no spacing, so it always passes the length check.
            if (forceSets.Type == ForceSetType.Monomial)
            {
                return true;
            }
            else if (forceSets.Type == ForceSetType.Binomial)
            {
                if (forceSets.Configuration == TopologicalConfiguration.Inbetween)
                {
                    // Inbetween pairs are limited only from above, and the bound is twice the
                    // maximum. Example: maximumDistance = 5 accepts any spacing below 10,
                    // including 0.
                    if (forceSets.Point1.Coord.DistanceTo(forceSets.Point2.Coord) >= 2 * input.maximumDistance)
                    {
                        return false;
                    }
                }
                else if (forceSets.Configuration == TopologicalConfiguration.Peripheral ||
                         forceSets.Configuration == TopologicalConfiguration.Central)
                {
                    // Peripheral and Central pairs must lie within [minimumDistance,
                    // maximumDistance]. Both bounds are inclusive.
                    double distance = forceSets.Point1.Coord.DistanceTo(forceSets.Point2.Coord);
                    if (distance > input.maximumDistance || distance < input.minimumDistance)
                    {
                        return false;
                    }
                }
            }
            else if (forceSets.Type == ForceSetType.Trinomial)
            {
                if (forceSets.Configuration == TopologicalConfiguration.Inbetween)
                {
                    // For an Inbetween trinomial, the second and third anchors form the bounded
                    // bar. The first span only has the doubled upper limit.
                    double distance2 = forceSets.Point2.Coord.DistanceTo(forceSets.Point3.Coord);
                    // The doubled limit is strict (>=), while the bar bounds are inclusive.
                    // Example: with min 1 and max 5, spans of 9.99 and 5 pass, but a first span of
                    // 10 fails.
                    if (forceSets.Point1.Coord.DistanceTo(forceSets.Point2.Coord) >= 2 * input.maximumDistance ||
                            distance2 < input.minimumDistance || distance2 > input.maximumDistance)
                    {
                        return false;
                    }
                }
                else if (forceSets.Configuration == TopologicalConfiguration.Peripheral)
                {
                    // Both consecutive spans (1→2 and 2→3) must respect the bounds. The 1→3 span
                    // is not checked.
                    double distance1 = forceSets.Point1.Coord.DistanceTo(forceSets.Point2.Coord);
                    double distance2 = forceSets.Point2.Coord.DistanceTo(forceSets.Point3.Coord);
                    if (distance1 > input.maximumDistance || distance1 < input.minimumDistance ||
                            distance2 > input.maximumDistance || distance2 < input.minimumDistance)
                    {
                        return false;
                    }
                }
                else if (forceSets.Configuration == TopologicalConfiguration.Central)
                {
                    // Central trinomials skip every length check.
                    return true;
                }
            }

            // Any type or configuration not handled above counts as satisfying the constraints.
            return true;
        }

        /// <summary>
        /// Select the forces created by the l-bar structure in planar cases.
        /// </summary>
        /// <param name="tempForces">Temporary list of forces.</param>
        /// <param name="designdomain">Design domain of forces.</param>
        /// <param name="forceS">ForceSet selected</param>
        /// <returns>A selected <see cref="ForceSet"/>.</returns>
        internal static bool SetForces2Bar(List<Force> tempForces, Domain designdomain, out ForceSet forceS)
        {
            // Assigned before the search so the out parameter is set even when no pair is found.
            // On failure, the caller gets this default set.
            forceS = new ForceSet();

            // Tries every unordered pair once, in list order, and stops at the first match. Which
            // pair is returned therefore depends on the order of tempForces.
            for (int i = 0; i < tempForces.Count - 1; i++)
            {
                Force f1 = tempForces[i];
                for (int j = i + 1; j < tempForces.Count; j++)
                {
                    Force f2 = tempForces[j];

                    // A match needs exactly opposite directions, absolute magnitudes equal within
                    // tolerance, and reachable anchors. Example: magnitudes 10 and -10.0000001
                    // count as equal.
                    if ((CompGeometry.Equals(f1.Direction, -f2.Direction) &&
                            Math.Abs(Math.Abs(f1.Magnitude) - Math.Abs(f2.Magnitude)) < CompGeometry.Tolerance) &&
                                designdomain.IsPtReachable(f1.Anchor.Coord, f2.Anchor.Coord))
                    {
                        // Built with the Any configuration, unlike the sets produced by the
                        // generators below.
                        forceS = new ForceSet(f1, f2, designdomain, TopologicalConfiguration.Any); 
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Shuffles the elements of a list based on an indicated random seed integer. This ensures the whole list is reordered.
        /// </summary>
        /// <param name="list">The list we aim to shuffle.</param>
        /// <param name="seed">The seed to control the randomness so the list is reordered.</param>
        private static void Shuffle(this List<ForceSet> list, int seed)
        {
            // A fresh generator from the seed makes the shuffle repeatable. Equal seeds on equal
            // lists give equal orders.
            var rng = new Random(seed);
            int n = list.Count;
            // Fisher-Yates shuffle. Each position n is swapped with a random index in [0, n].
            // Lists of 0 or 1 items are left unchanged.
            while (n > 1)
            {
                n--;
                // The upper bound passed to Next is exclusive, so n + 1 lets an element stay in
                // place. Without this, some permutations could never occur.
                int k = rng.Next(n + 1);
                ForceSet value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }

        // Random select functions
        private static List<ForceSet> Random_Any(List<Force> tempForces, Domain designdomain, System.Random random)
        {
            // Picks the set size at random. Next(0, 3) yields 0, 1 or 2, while Next(0, 2) yields
            // only 0 or 1, so planar domains never pick trinomials.
            int cases;
            if (!designdomain.isPlanar)
            {
                cases = random.Next(0, 3); // Spatial cases
            }
            else
            {
                cases = random.Next(0, 2); // Planar cases
            }
            switch (cases)
            {
                case 0: // Monomials
                    // The sub-seed comes from the shared generator, giving a value in 0..999.
                    // Consecutive calls with the same Random instance therefore produce different
                    // shuffles.
                    return RandomMonomial(tempForces, designdomain, (int)(1000 * random.NextDouble()));
                case 1: // Binomials
                    return RandomBinomial_Any(tempForces, designdomain, (int)(1000 * random.NextDouble()));
                case 2: // Trinomials
                    return RandomTrinomial_Any(tempForces, designdomain, (int)(1000 * random.NextDouble()));
                // Unreachable with the ranges above. It keeps the switch total.
                default:
                    return new List<ForceSet>();
            }
        }

        private static List<ForceSet> RandomMonomial(List<Force> tempForces, Domain designdomain, int seed)
        {
            // Random shuffles
            List<ForceSet> selected = Monomials(tempForces, designdomain);
            // The shuffle works in place on the freshly built list, so no caller-owned list is
            // reordered.
            selected.Shuffle(seed);

            return selected;
        }
        private static List<ForceSet> RandomBinomial_Any(List<Force> tempForces, Domain designdomain, int seed)
        {
            // Random shuffles
            List<ForceSet> selected = Binomials_Any(tempForces, designdomain);
            // The list holds every ordered Inbetween pair plus the reachable Peripheral ones
            // before shuffling.
            selected.Shuffle(seed);

            return selected;
        }
        private static List<ForceSet> RandomBinomial_InbetweenCentral(List<Force> tempForces, Domain designdomain, int seed)
        {
            // Random shuffles
            var selected = Binomials_InbetweenCentral(tempForces, designdomain);
            selected.Shuffle(seed);
            return selected;
        }
        private static List<ForceSet> RandomBinomial_Peripheral(List<Force> tempForces, Domain designdomain, int seed)
        {
            // Random shuffles
            var selected = Binomials_Peripheral(tempForces, designdomain);
            selected.Shuffle(seed);
            return selected;
        }
        private static List<ForceSet> RandomTrinomial_Any(List<Force> tempForces, Domain designdomain, int seed)
        {
            // Planar domains cannot hold three-load sets, so this falls back to the binomial
            // shuffle with the same seed.
            if (!designdomain.isPlanar)
            {
                // Random shuffles
                List<ForceSet> selected = Trinomials_Any(tempForces, designdomain);
                selected.Shuffle(seed);

                return selected;
            }
            else
            {
                return RandomBinomial_Any(tempForces, designdomain, seed);
            }
        }
        private static List<ForceSet> RandomTrinomial_Inbetween(List<Force> tempForces, Domain designdomain, int seed)
        {
            // Random shuffles
            if (!designdomain.isPlanar)
            {
                // Only spatial domains reach the trinomial generators.
                List<ForceSet> selected = Trinomials_Inbetween(tempForces, designdomain);
                selected.Shuffle(seed);
                return selected;
            }
            else
            {
                // The planar fallback keeps the Inbetween/Central grouping of binomials.
                return RandomBinomial_InbetweenCentral(tempForces, designdomain, seed);
            }
        }
        private static List<ForceSet> RandomTrinomial_Central(List<Force> tempForces, Domain designdomain, int seed)
        {
            // Random shuffles
            if (!designdomain.isPlanar)
            {
                List<ForceSet> selected = Trinomials_Central(tempForces, designdomain);
                selected.Shuffle(seed);
                return selected;
            }
            else
            {
                // A planar Central trinomial falls back to Inbetween/Central binomials, not to
                // Peripheral ones.
                return RandomBinomial_InbetweenCentral(tempForces, designdomain, seed);
            }
        }
        private static List<ForceSet> RandomTrinomial_Peripheral(List<Force> tempForces, Domain designdomain, int seed)
        {
            // Random shuffles
            if (!designdomain.isPlanar)
            {
                List<ForceSet> selected = Trinomials_Peripheral(tempForces, designdomain);
                selected.Shuffle(seed);
                return selected;
            }
            else
            {
                // A planar Peripheral trinomial falls back to Peripheral binomials, so
                // reachability still filters the pairs.
                return RandomBinomial_Peripheral(tempForces, designdomain, seed);
            }
        }
        // Min magnitude select functions
        private static List<ForceSet> MinMagnitudeMonomial(List<Force> tempForces, Domain designdomain)
        {
            // Compute magnitudes
            return Magnitudes(Monomials(tempForces, designdomain), designdomain);
        }
        /// <summary>
        /// Ascending and lexicographic: the first force's magnitude decides, and the second only
        /// breaks ties.
        /// </summary>
        private static List<ForceSet> MinMagnitudeBinomial_Any(List<Force> tempForces, Domain designdomain)
        {
            // Compute magnitudes
            return Magnitudes(Binomials_Any(tempForces, designdomain), designdomain);
        }
        /// <summary>
        /// Example: magnitude pairs [2, 9] and [3, 1] sort as [2, 9] first. The total load does not
        /// matter.
        /// </summary>
        private static List<ForceSet> MinMagnitudeBinomial_InbetweenCentral(List<Force> tempForces, Domain designdomain)
        {
            // Compute magnitudes
            return Magnitudes(Binomials_InbetweenCentral(tempForces, designdomain), designdomain);
        }
        /// <summary>
        /// Only reachable pairs are ranked, because the Peripheral generator filters them first.
        /// </summary>
        private static List<ForceSet> MinMagnitudeBinomial_Peripheral(List<Force> tempForces, Domain designdomain)
        {
            // Compute magnitudes
            return Magnitudes(Binomials_Peripheral(tempForces, designdomain), designdomain);
        }
        /// <summary>
        /// Planar domains rank binomials instead, so the result may contain two-load sets.
        /// </summary>
        private static List<ForceSet> MinMagnitudeTrinomial_Any(List<Force> tempForces, Domain designdomain)
        {
            // Compute magnitudes
            if (!designdomain.isPlanar)
            {
                return Magnitudes(Trinomials_Any(tempForces, designdomain), designdomain);
            }
            else
            {
                return MinMagnitudeBinomial_Any(tempForces, designdomain);
            }
        }
        /// <summary>
        /// The trinomial ordering compares the three magnitudes in the set's own order.
        /// </summary>
        private static List<ForceSet> MinMagnitudeTrinomial_Inbetween(List<Force> tempForces, Domain designdomain)
        {
            // Compute magnitudes
            if (!designdomain.isPlanar)
            {
                return Magnitudes(Trinomials_Inbetween(tempForces, designdomain), designdomain);
            }
            else
            {
                return MinMagnitudeBinomial_InbetweenCentral(tempForces, designdomain);
            }
        }
        /// <summary>
        /// Each Central triple appears in three rotations, and each rotation is ranked separately
        /// by its leading magnitude.
        /// </summary>
        private static List<ForceSet> MinMagnitudeTrinomial_Central(List<Force> tempForces, Domain designdomain)
        {
            // Compute magnitudes
            if (!designdomain.isPlanar)
            {
                return Magnitudes(Trinomials_Central(tempForces, designdomain), designdomain);
            }
            else
            {
                return MinMagnitudeBinomial_InbetweenCentral(tempForces, designdomain);
            }
        }
        /// <summary>
        /// A planar Peripheral request drops to Peripheral binomials.
        /// </summary>
        private static List<ForceSet> MinMagnitudeTrinomial_Peripheral(List<Force> tempForces, Domain designdomain)
        {
            // Compute magnitudes
            if (!designdomain.isPlanar)
            {
                return Magnitudes(Trinomials_Peripheral(tempForces, designdomain), designdomain);
            }
            else
            {
                return MinMagnitudeBinomial_Peripheral(tempForces, designdomain);
            }
        }
        // Max magnitude select functions
        private static List<ForceSet> MaxMagnitudeMonomial(List<Force> tempForces, Domain designdomain)
        {
            // Compute magnitudes
            List<ForceSet> selected = Magnitudes(Monomials(tempForces, designdomain), designdomain);
            // Reverse of the lexicographic ascending order, so the largest first-force magnitude
            // leads.
            selected.Reverse();
            return selected;
        }
        private static List<ForceSet> MaxMagnitudeBinomial_Any(List<Force> tempForces, Domain designdomain)
        {
            // Compute magnitudes
            List<ForceSet> selected = Magnitudes(
                                                Binomials_Any(tempForces, designdomain), designdomain);
            // Ties on the full magnitude vector are reversed along with everything else.
            selected.Reverse();
            return selected;
        }
        private static List<ForceSet> MaxMagnitudeBinomial_InbetweenCentral(List<Force> tempForces, Domain designdomain)
        {
            // Compute magnitudes
            List<ForceSet> selected = Magnitudes(
                                                Binomials_InbetweenCentral(tempForces, designdomain), designdomain);
            // Both orderings of each pair are present, so each unordered pair can appear twice at
            // different ranks.
            selected.Reverse();
            return selected;
        }
        private static List<ForceSet> MaxMagnitudeBinomial_Peripheral(List<Force> tempForces, Domain designdomain)
        {
            // Compute magnitudes
            List<ForceSet> selected = Magnitudes(
                                                Binomials_Peripheral(tempForces, designdomain), designdomain);
            // Only the pairs that passed the reachability filter are reversed.
            selected.Reverse();
            return selected;
        }
        /// <summary>
        /// The descending trinomial ranking applies only to spatial domains.
        /// </summary>
        private static List<ForceSet> MaxMagnitudeTrinomial_Any(List<Force> tempForces, Domain designdomain)
        {
            // Compute magnitudes
            if (!designdomain.isPlanar)
            {
                // Sorted ascending by the magnitude vector, then flipped.
                List<ForceSet> selected = Magnitudes(
                                                    Trinomials_Any(tempForces, designdomain), designdomain);
                selected.Reverse();
                return selected;
            }
            else
            {
                // The planar fallback is the descending binomial variant, which keeps the
                // direction of the rule.
                return MaxMagnitudeBinomial_Any(tempForces, designdomain);
            }
        }
        /// <summary>
        /// Only Inbetween triples, which already passed the reachability filter, are ranked here.
        /// </summary>
        private static List<ForceSet> MaxMagnitudeTrinomial_Inbetween(List<Force> tempForces, Domain designdomain)
        {
            // Compute magnitudes
            if (!designdomain.isPlanar)
            {
                // The vector order follows Force1, Force2, Force3 as stored in the set.
                List<ForceSet> selected = Magnitudes(
                                                    Trinomials_Inbetween(tempForces, designdomain), designdomain);
                selected.Reverse();
                return selected;
            }
            else
            {
                // Planar domains fall back to Inbetween/Central binomials.
                return MaxMagnitudeBinomial_InbetweenCentral(tempForces, designdomain);
            }
        }
        /// <summary>
        /// The three rotations of each Central triple compete separately.
        /// </summary>
        private static List<ForceSet> MaxMagnitudeTrinomial_Central(List<Force> tempForces, Domain designdomain)
        {
            // Compute magnitudes
            if (!designdomain.isPlanar)
            {
                // Ascending by the magnitude vector, then flipped.
                List<ForceSet> selected = Magnitudes(
                                                    Trinomials_Central(tempForces, designdomain), designdomain);
                selected.Reverse();
                return selected;
            }
            else
            {
                return MaxMagnitudeBinomial_InbetweenCentral(tempForces, designdomain);
            }
        }
        /// <summary>
        /// Descending ranking for Peripheral triples.
        /// </summary>
        private static List<ForceSet> MaxMagnitudeTrinomial_Peripheral(List<Force> tempForces, Domain designdomain)
        {
            // Compute magnitudes
            if (!designdomain.isPlanar)
            {
                // Ascending by the magnitude vector, then flipped.
                List<ForceSet> selected = Magnitudes(
                                                    Trinomials_Peripheral(tempForces, designdomain), designdomain);
                selected.Reverse();
                return selected;
            }
            else
            {
                // Planar domains fall back to Peripheral binomials.
                return MaxMagnitudeBinomial_Peripheral(tempForces, designdomain);
            }
        }
        // Oldest select functions
        private static List<ForceSet> OldestMonomial(List<Force> tempForces, Domain designdomain)
        {
            // Oldness - Ordered by id
            return Oldness(Monomials(tempForces, designdomain), designdomain);
        }
        /// <summary>
        /// Ids are compared as doubles. Pairs are ranked by the first force's id, then the second.
        /// </summary>
        private static List<ForceSet> OldestBinomial_Any(List<Force> tempForces, Domain designdomain)
        {
            // Oldness - Ordered by id
            return Oldness(
                                Binomials_Any(tempForces, designdomain), designdomain);
        }
        /// <summary>
        /// Example: id pairs [1, 7] and [2, 0] rank [1, 7] first.
        /// </summary>
        private static List<ForceSet> OldestBinomial_InbetweenCentral(List<Force> tempForces, Domain designdomain)
        {
            // Oldness - Ordered by id
            return Oldness(
                                Binomials_InbetweenCentral(tempForces, designdomain), designdomain);
        }
        /// <summary>
        /// Only reachable pairs are included.
        /// </summary>
        private static List<ForceSet> OldestBinomial_Peripheral(List<Force> tempForces, Domain designdomain)
        {
            // Oldness - Ordered by id
            return Oldness(
                                Binomials_Peripheral(tempForces, designdomain), designdomain);
        }
        /// <summary>
        /// Planar domains substitute binomials.
        /// </summary>
        private static List<ForceSet> OldestTrinomial_Any(List<Force> tempForces, Domain designdomain)
        {
            // Oldness - Ordered by id
            if (!designdomain.isPlanar)
            {
                // The first force's id leads the comparison.
                return Oldness(
                                                    Trinomials_Any(tempForces, designdomain), designdomain);
            }
            else
            {
                // Planar domains fall back to binomials of any configuration.
                return OldestBinomial_Any(tempForces, designdomain);
            }
        }
        /// <summary>
        /// Only Inbetween triples are ranked.
        /// </summary>
        private static List<ForceSet> OldestTrinomial_Inbetween(List<Force> tempForces, Domain designdomain)
        {
            // Oldness - Ordered by id
            if (!designdomain.isPlanar)
            {
                // The comparison follows the id order stored in each set.
                return Oldness(
                                                    Trinomials_Inbetween(tempForces, designdomain), designdomain);
            }
            else
            {
                // Planar domains fall back to Inbetween/Central binomials.
                return OldestBinomial_InbetweenCentral(tempForces, designdomain);
            }
        }
        /// <summary>
        /// Each rotation of a Central triple is ranked by its own leading id.
        /// </summary>
        private static List<ForceSet> OldestTrinomial_Central(List<Force> tempForces, Domain designdomain)
        {
            // Oldness - Ordered by id
            if (!designdomain.isPlanar)
            {
                // The first force's id leads the comparison.
                return Oldness(
                                                    Trinomials_Central(tempForces, designdomain), designdomain);
            }
            else
            {
                // Planar domains fall back to Inbetween/Central binomials.
                return OldestBinomial_InbetweenCentral(tempForces, designdomain);
            }
        }
        /// <summary>
        /// Only Peripheral triples are ranked.
        /// </summary>
        private static List<ForceSet> OldestTrinomial_Peripheral(List<Force> tempForces, Domain designdomain)
        {
            // Oldness - Ordered by id
            if (!designdomain.isPlanar)
            {
                // The first force's id leads the comparison.
                return Oldness(
                                                    Trinomials_Peripheral(tempForces, designdomain), designdomain);
            }
            else
            {
                // Planar domains fall back to Peripheral binomials.
                return OldestBinomial_Peripheral(tempForces, designdomain);
            }
        }

        // Newest select functions
        private static List<ForceSet> NewestMonomial(List<Force> tempForces, Domain designdomain)
        {
            // Oldness - Ordered by id
            List<ForceSet> selected = Oldness(Monomials(tempForces, designdomain), designdomain);
            // Reversing the ascending id order puts the highest id first.
            selected.Reverse();
            return selected;
        }
        /// <summary>
        /// The descending pair order is the exact mirror of OldestBinomial_Any.
        /// </summary>
        private static List<ForceSet> NewestBinomial_Any(List<Force> tempForces, Domain designdomain)
        {
            // Oldness - Ordered by id
            List<ForceSet> selected = Oldness(
                                                Binomials_Any(tempForces, designdomain), designdomain);
            // Ties are reversed along with everything else.
            selected.Reverse();
            return selected;
        }
        /// <summary>
        /// Descending ids over Inbetween/Central pairs.
        /// </summary>
        private static List<ForceSet> NewestBinomial_InbetweenCentral(List<Force> tempForces, Domain designdomain)
        {
            // Oldness - Ordered by id
            List<ForceSet> selected = Oldness(
                                                Binomials_InbetweenCentral(tempForces, designdomain), designdomain);
            // The full ascending list is flipped.
            selected.Reverse();
            return selected;
        }
        /// <summary>
        /// Descending ids over the reachable pairs only.
        /// </summary>
        private static List<ForceSet> NewestBinomial_Peripheral(List<Force> tempForces, Domain designdomain)
        {
            // Oldness - Ordered by id
            List<ForceSet> selected = Oldness(
                                                Binomials_Peripheral(tempForces, designdomain), designdomain);
            // The full ascending list is flipped.
            selected.Reverse();
            return selected;
        }
        /// <summary>
        /// The descending trinomial ranking applies only to spatial domains.
        /// </summary>
        private static List<ForceSet> NewestTrinomial_Any(List<Force> tempForces, Domain designdomain)
        {
            // Oldness - Ordered by id
            if (!designdomain.isPlanar)
            {
                // Ascending by id vector, then flipped.
                List<ForceSet> selected = Oldness(
                                                    Trinomials_Any(tempForces, designdomain), designdomain);
                selected.Reverse();
                return selected;
            }
            else
            {
                // Planar domains fall back to binomials of any configuration.
                return NewestBinomial_Any(tempForces, designdomain);
            }
        }
        /// <summary>
        /// Only Inbetween triples are ranked.
        /// </summary>
        private static List<ForceSet> NewestTrinomial_Inbetween(List<Force> tempForces, Domain designdomain)
        {
            // Oldness - Ordered by id
            if (!designdomain.isPlanar)
            {
                // Ascending by id vector, then flipped.
                List<ForceSet> selected = Oldness(
                                                    Trinomials_Inbetween(tempForces, designdomain), designdomain);
                selected.Reverse();
                return selected;
            }
            else
            {
                // Planar domains fall back to Inbetween/Central binomials.
                return NewestBinomial_InbetweenCentral(tempForces, designdomain);
            }
        }
        /// <summary>
        /// Each rotation of a Central triple is ranked separately.
        /// </summary>
        private static List<ForceSet> NewestTrinomial_Central(List<Force> tempForces, Domain designdomain)
        {
            //Oldness - Ordered by id
            if (!designdomain.isPlanar)
            {
                // Ascending by id vector, then flipped.
                List<ForceSet> selected = Oldness(
                                                    Trinomials_Central(tempForces, designdomain), designdomain);
                selected.Reverse();
                return selected;
            }
            else
            {
                // Planar domains fall back to Inbetween/Central binomials.
                return NewestBinomial_InbetweenCentral(tempForces, designdomain);
            }
        }
        /// <summary>
        /// Only Peripheral triples are ranked.
        /// </summary>
        private static List<ForceSet> NewestTrinomial_Peripheral(List<Force> tempForces, Domain designdomain)
        {
            // Oldness - Ordered by id
            if (!designdomain.isPlanar)
            {
                // Ascending by id vector, then flipped.
                List<ForceSet> selected = Oldness(
                                                    Trinomials_Peripheral(tempForces, designdomain), designdomain);
                selected.Reverse();
                return selected;
            }
            else
            {
                // Planar domains fall back to Peripheral binomials.
                return NewestBinomial_Peripheral(tempForces, designdomain);
            }
        }

        // Closest select functions
        private static List<ForceSet> ClosestBinomial_Any(List<Force> tempForces, Domain designdomain)
        {
            // Proximity (max distance of every force set)
            return Proximity(Binomials_Any(tempForces, designdomain), designdomain);
        }
        /// <summary>
        /// Both orderings of a pair share the same anchor spacing. They tie and are ordered only by
        /// ForceSetComparer.
        /// </summary>
        private static List<ForceSet> ClosestBinomial_InbetweenCentral(List<Force> tempForces, Domain designdomain)
        {
            // Proximity (max distance of every force set)
            return Proximity(Binomials_InbetweenCentral(tempForces, designdomain), designdomain);
        }
        /// <summary>
        /// Spacing is rounded to 4 decimals. Example: 2.00003 and 2.00001 tie at 2.
        /// </summary>
        private static List<ForceSet> ClosestBinomial_Peripheral(List<Force> tempForces, Domain designdomain)
        {
            // Proximity (max distance of every force set)
            return Proximity(Binomials_Peripheral(tempForces, designdomain), designdomain);
        }
        /// <summary>
        /// Spatial triples are scored by anchor triangle area instead of spacing.
        /// </summary>
        private static List<ForceSet> ClosestTrinomial_Any(List<Force> tempForces, Domain designdomain)
        {
            // Proximity (max distance of every force set)
            if (!designdomain.isPlanar)
            {
                // Collinear triples fall under the tolerance and are dropped, not ranked last.
                return Proximity(Trinomials_Any(tempForces, designdomain), designdomain);
            }
            else
            {
                // The planar fallback ranks pairs by spacing.
                return ClosestBinomial_Any(tempForces, designdomain);
            }
        }
        /// <summary>
        /// Inbetween triples are ranked by triangle area.
        /// </summary>
        private static List<ForceSet> ClosestTrinomial_Inbetween(List<Force> tempForces, Domain designdomain)
        {
            // Proximity (max distance of every force set)
            if (!designdomain.isPlanar)
            {
                // Degenerate triangles are dropped before the sort.
                return Proximity(Trinomials_Inbetween(tempForces, designdomain), designdomain);
            }
            else
            {
                // Planar domains fall back to Inbetween/Central binomials.
                return ClosestBinomial_InbetweenCentral(tempForces, designdomain);
            }
        }
        /// <summary>
        /// The three rotations of a Central triple have the same area, so they tie and are ordered
        /// by the comparer.
        /// </summary>
        private static List<ForceSet> ClosestTrinomial_Central(List<Force> tempForces, Domain designdomain)
        {
            // The area ranking applies only to spatial domains.
            if (!designdomain.isPlanar)
            {
                // Ascending by triangle area.
                return Proximity(Trinomials_Central(tempForces, designdomain), designdomain);
            }
            else
            {
                // Planar domains fall back to Inbetween/Central binomials.
                return ClosestBinomial_InbetweenCentral(tempForces, designdomain);
            }
        }
        /// <summary>
        /// Peripheral triples are ranked by triangle area.
        /// </summary>
        private static List<ForceSet> ClosestTrinomial_Peripheral(List<Force> tempForces, Domain designdomain)
        {
            // Proximity (max distance of every force set)
            if (!designdomain.isPlanar)
            {
                // Degenerate triangles are dropped before the sort.
                return Proximity(Trinomials_Peripheral(tempForces, designdomain), designdomain);
            }
            else
            {
                // Planar domains fall back to Peripheral binomials.
                return ClosestBinomial_Peripheral(tempForces, designdomain);
            }
        }

        // Furthest select functions
        private static List<ForceSet> FurthestBinomial_Any(List<Force> tempForces, Domain designdomain)
        {
            // Proximity (max distance of every force set)
            List<ForceSet> selected = Proximity(Binomials_Any(tempForces, designdomain), designdomain);
            // The largest anchor spacing comes first.
            selected.Reverse();
            return selected;
        }
        /// <summary>
        /// Internal rather than private, so code outside this class can also rank pairs by widest
        /// spacing first.
        /// </summary>
        internal static List<ForceSet> FurthestBinomial_InbetweenCentral(List<Force> tempForces, Domain designdomain)
        {
            // Proximity (max distance of every force set)
            List<ForceSet> selected = Proximity(Binomials_InbetweenCentral(tempForces, designdomain), designdomain);
            // Ascending spacing, flipped.
            selected.Reverse();
            return selected;
        }
        private static List<ForceSet> FurthestBinomial_Peripheral(List<Force> tempForces, Domain designdomain)
        {
            // Proximity (max distance of every force set)
            List<ForceSet> selected = Proximity(Binomials_Peripheral(tempForces, designdomain), designdomain);
            // Only reachable pairs are reversed.
            selected.Reverse();
            return selected;
        }
        /// <summary>
        /// The descending area ranking applies only to spatial domains.
        /// </summary>
        private static List<ForceSet> FurthestTrinomial_Any(List<Force> tempForces, Domain designdomain)
        {
            // Proximity (max distance of every force set)
            if (!designdomain.isPlanar)
            {
                // Largest area first after the reversal. Degenerate triangles are already
                // excluded.
                List<ForceSet> selected = Proximity(
                                                    Trinomials_Any(tempForces, designdomain), designdomain);
                selected.Reverse();
                return selected;
            }
            else
            {
                // Planar domains fall back to binomials of any configuration.
                return FurthestBinomial_Any(tempForces, designdomain);
            }
        }
        /// <summary>
        /// Inbetween triples are ranked by descending area.
        /// </summary>
        private static List<ForceSet> FurthestTrinomial_Inbetween(List<Force> tempForces, Domain designdomain)
        {
            // Proximity (max distance of every force set)
            if (!designdomain.isPlanar)
            {
                // Ascending by area, then flipped.
                List<ForceSet> selected = Proximity(
                                                    Trinomials_Inbetween(tempForces, designdomain), designdomain);
                selected.Reverse();
                return selected;
            }
            else
            {
                // Planar domains fall back to Inbetween/Central binomials.
                return FurthestBinomial_InbetweenCentral(tempForces, designdomain);
            }
        }
        /// <summary>
        /// Central rotations tie and are reversed together.
        /// </summary>
        private static List<ForceSet> FurthestTrinomial_Central(List<Force> tempForces, Domain designdomain)
        {
            // Proximity (max distance of every force set)
            if (!designdomain.isPlanar)
            {
                // Ascending by area, then flipped.
                List<ForceSet> selected = Proximity(
                                                    Trinomials_Central(tempForces, designdomain), designdomain);
                selected.Reverse();
                return selected;
            }
            else
            {
                // Planar domains fall back to Inbetween/Central binomials.
                return FurthestBinomial_InbetweenCentral(tempForces, designdomain);
            }
        }
        /// <summary>
        /// Peripheral triples are ranked by descending area.
        /// </summary>
        private static List<ForceSet> FurthestTrinomial_Peripheral(List<Force> tempForces, Domain designdomain)
        {
            // Proximity (max distance of every force set)
            if (!designdomain.isPlanar)
            {
                // Ascending by area, then flipped.
                List<ForceSet> selected = Proximity(
                                                    Trinomials_Peripheral(tempForces, designdomain), designdomain);
                selected.Reverse();
                return selected;
            }
            else
            {
                // Planar domains fall back to Peripheral binomials.
                return FurthestBinomial_Peripheral(tempForces, designdomain);
            }
        }

        // Closest Centroid select functions
        private static List<ForceSet> ClosestCentroidMonomial(List<Force> tempForces, Domain designdomain)
        {
            // Distance to design domain's centroid
            return DistancesTo(Monomials(
                                tempForces, designdomain), designdomain, designdomain.centroid);
        }
        /// <summary>
        /// A pair's score is the area of the triangle it forms with the centroid, which is smallest
        /// when the pair lies in line with the centroid.
        /// </summary>
        private static List<ForceSet> ClosestCentroidBinomial_Any(List<Force> tempForces, Domain designdomain)
        {
            // Distance to design domain's centroid
            return DistancesTo(Binomials_Any(
                                tempForces, designdomain), designdomain, designdomain.centroid);
        }
        /// <summary>
        /// Pairs whose triangle with the centroid has near-zero area are dropped, so a pair aligned
        /// with the centroid is absent rather than ranked first.
        /// </summary>
        private static List<ForceSet> ClosestCentroidBinomial_InbetweenCentral(List<Force> tempForces, Domain designdomain)
        {
            // Distance to design domain's centroid
            return DistancesTo(Binomials_InbetweenCentral(
                                tempForces, designdomain), designdomain, designdomain.centroid);
        }
        /// <summary>
        /// Same area score, applied to reachable pairs only.
        /// </summary>
        private static List<ForceSet> ClosestCentroidBinomial_Peripheral(List<Force> tempForces, Domain designdomain)
        {
            // Distance to design domain's centroid
            return DistancesTo(Binomials_Peripheral(
                                tempForces, designdomain), designdomain, designdomain.centroid);
        }
        /// <summary>
        /// Spatial triples use the area of the four-point polygon with the centroid.
        /// </summary>
        private static List<ForceSet> ClosestCentroidTrinomial_Any(List<Force> tempForces, Domain designdomain)
        {
            // Distance to design domain's centroid
            if (!designdomain.isPlanar)
            {
                // Near-zero polygons are dropped before the sort.
                return DistancesTo(Trinomials_Any(
                                                    tempForces, designdomain), designdomain, designdomain.centroid);
            }
            else
            {
                // Planar domains fall back to binomials of any configuration.
                return ClosestCentroidBinomial_Any(tempForces, designdomain);
            }
        }
        /// <summary>
        /// Inbetween triples are scored against the centroid.
        /// </summary>
        private static List<ForceSet> ClosestCentroidTrinomial_Inbetween(List<Force> tempForces, Domain designdomain)
        {
            // Distance to design domain's centroid
            if (!designdomain.isPlanar)
            {
                // Near-zero polygons are dropped before the sort.
                return DistancesTo(Trinomials_Inbetween(
                                                    tempForces, designdomain), designdomain, designdomain.centroid);
            }
            else
            {
                // Planar domains fall back to Inbetween/Central binomials.
                return ClosestCentroidBinomial_InbetweenCentral(tempForces, designdomain);
            }
        }
        /// <summary>
        /// Central triples are scored against the centroid.
        /// </summary>
        private static List<ForceSet> ClosestCentroidTrinomial_Central(List<Force> tempForces, Domain designdomain)
        {
            // Distance to design domain's centroid
            if (!designdomain.isPlanar)
            {
                // The polygon point order follows each rotation's stored order.
                return DistancesTo(Trinomials_Central(
                                                    tempForces, designdomain), designdomain, designdomain.centroid);
            }
            else
            {
                // Planar domains fall back to Inbetween/Central binomials.
                return ClosestCentroidBinomial_InbetweenCentral(tempForces, designdomain);
            }
        }
        /// <summary>
        /// Peripheral triples are scored against the centroid.
        /// </summary>
        private static List<ForceSet> ClosestCentroidTrinomial_Peripheral(List<Force> tempForces, Domain designdomain)
        {
            // Distance to design domain's centroid
            if (!designdomain.isPlanar)
            {
                // Near-zero polygons are dropped before the sort.
                return DistancesTo(Trinomials_Peripheral(
                                                    tempForces, designdomain), designdomain, designdomain.centroid);
            }
            else
            {
                // Planar domains fall back to Peripheral binomials.
                return ClosestCentroidBinomial_Peripheral(tempForces, designdomain);
            }
        }

        // Furthest Centroid select functions
        private static List<ForceSet> FurthestCentroidMonomial(List<Force> tempForces, Domain designdomain)
        {
            // Distance to design domain's centroid
            List<ForceSet> selected = DistancesTo(
                                Monomials(tempForces, designdomain), designdomain, designdomain.centroid);
            // A monomial's rounded distance to the centroid, in descending order.
            selected.Reverse();
            return selected;
        }
        /// <summary>
        /// Area against the centroid, largest first.
        /// </summary>
        private static List<ForceSet> FurthestCentroidBinomial_Any(List<Force> tempForces, Domain designdomain)
        {
            // Distance to design domain's centroid
            List<ForceSet> selected = DistancesTo(
                                Binomials_Any(tempForces, designdomain), designdomain, designdomain.centroid);
            // The ascending list is flipped.
            selected.Reverse();
            return selected;
        }
        /// <summary>
        /// Inbetween/Central pairs, largest area first.
        /// </summary>
        private static List<ForceSet> FurthestCentroidBinomial_InbetweenCentral(List<Force> tempForces, Domain designdomain)
        {
            // Distance to design domain's centroid
            List<ForceSet> selected = DistancesTo(
                                Binomials_InbetweenCentral(tempForces, designdomain), designdomain,
                                designdomain.centroid);
            // The ascending list is flipped.
            selected.Reverse();
            return selected;
        }
        /// <summary>
        /// Reachable pairs, largest area first.
        /// </summary>
        private static List<ForceSet> FurthestCentroidBinomial_Peripheral(List<Force> tempForces, Domain designdomain)
        {
            // Distance to design domain's centroid
            List<ForceSet> selected = DistancesTo(
                                Binomials_Peripheral(tempForces, designdomain), designdomain, designdomain.centroid);
            // The ascending list is flipped.
            selected.Reverse();
            return selected;
        }
        /// <summary>
        /// The descending centroid ranking applies only to spatial domains.
        /// </summary>
        private static List<ForceSet> FurthestCentroidTrinomial_Any(List<Force> tempForces, Domain designdomain)
        {
            // Distance to design domain's centroid
            if (!designdomain.isPlanar)
            {
                // Degenerate polygons are excluded before the ranking is reversed.
                List<ForceSet> selected = DistancesTo(
                                                    Trinomials_Any(tempForces, designdomain), designdomain,
                                                    designdomain.centroid);
                // The ascending list is flipped.
                selected.Reverse();
                return selected;
            }
            else
            {
                // Planar domains fall back to binomials of any configuration.
                return FurthestCentroidBinomial_Any(tempForces, designdomain);
            }
        }
        /// <summary>
        /// Inbetween triples, largest area first.
        /// </summary>
        private static List<ForceSet> FurthestCentroidTrinomial_Inbetween(List<Force> tempForces, Domain designdomain)
        {
            // Distance to design domain's centroid
            if (!designdomain.isPlanar)
            {
                // Degenerate polygons are excluded before the ranking is reversed.
                List<ForceSet> selected = DistancesTo(
                                                    Trinomials_Inbetween(tempForces, designdomain), designdomain,
                                                    designdomain.centroid);
                // The ascending list is flipped.
                selected.Reverse();
                return selected;
            }
            else
            {
                // Planar domains fall back to Inbetween/Central binomials.
                return FurthestCentroidBinomial_InbetweenCentral( tempForces, designdomain);
            }
        }
        /// <summary>
        /// Central triples, largest area first.
        /// </summary>
        private static List<ForceSet> FurthestCentroidTrinomial_Central(List<Force> tempForces, Domain designdomain)
        {
            // Distance to design domain's centroid
            if (!designdomain.isPlanar)
            {
                // Degenerate polygons are excluded before the ranking is reversed.
                List<ForceSet> selected = DistancesTo(
                                                    Trinomials_Central(tempForces, designdomain), designdomain,
                                                    designdomain.centroid);
                // The ascending list is flipped.
                selected.Reverse();
                return selected;
            }
            else
            {
                // Planar domains fall back to Inbetween/Central binomials.
                return FurthestCentroidBinomial_InbetweenCentral(tempForces, designdomain);
            }
        }
        /// <summary>
        /// Peripheral triples, largest area first.
        /// </summary>
        private static List<ForceSet> FurthestCentroidTrinomial_Peripheral(List<Force> tempForces, Domain designdomain)
        {
            // Distance to design domain's centroid
            if (!designdomain.isPlanar)
            {
                // Degenerate polygons are excluded before the ranking is reversed.
                List<ForceSet> selected = DistancesTo(
                                                    Trinomials_Peripheral(tempForces, designdomain), designdomain,
                                                    designdomain.centroid);
                // The ascending list is flipped.
                selected.Reverse();
                return selected;
            }
            else
            {
                // Planar domains fall back to Peripheral binomials.
                return FurthestCentroidBinomial_Peripheral( tempForces, designdomain);
            }
        }

        // Closest to ptCloud select functions
        private static List<ForceSet> ClosestPtCloudMonomial(List<Force> tempForces, Domain designdomain)
        {
            // Distance to anchor ptsCloud centroid
            return DistancesTo(
                                Monomials(tempForces, designdomain), designdomain, CentroidPtCloud(tempForces));
        }
        /// <summary>
        /// The cloud centroid is the mean of all anchors in tempForces, not only of those in the
        /// set being scored.
        /// </summary>
        private static List<ForceSet> ClosestPtCloudBinomial_Any(List<Force> tempForces, Domain designdomain)
        {
            // Distance to anchor ptsCloud centroid
            return DistancesTo(
                                Binomials_Any(tempForces, designdomain), designdomain, CentroidPtCloud(tempForces));
        }
        /// <summary>
        /// Example: anchors (0,0,0), (2,0,0) and (2,2,0) give a reference point of (4/3, 2/3, 0).
        /// </summary>
        private static List<ForceSet> ClosestPtCloudBinomial_InbetweenCentral(List<Force> tempForces, Domain designdomain)
        {
            // Distance to anchor ptsCloud centroid
            return DistancesTo(Binomials_InbetweenCentral(tempForces, designdomain),
                                    designdomain, CentroidPtCloud(tempForces));
        }
        /// <summary>
        /// Reachable pairs are scored against the anchor-cloud centroid.
        /// </summary>
        private static List<ForceSet> ClosestPtCloudBinomial_Peripheral(List<Force> tempForces, Domain designdomain)
        {
            // Distance to anchor ptsCloud centroid
            return DistancesTo(Binomials_Peripheral(tempForces, designdomain),
                                    designdomain, CentroidPtCloud(tempForces));
        }
        /// <summary>
        /// Spatial triples are scored against the anchor-cloud centroid.
        /// </summary>
        private static List<ForceSet> ClosestPtCloudTrinomial_Any(List<Force> tempForces, Domain designdomain)
        {
            // Distance to anchor ptsCloud centroid
            if (!designdomain.isPlanar)
            {
                // The centroid is recomputed from tempForces on this call.
                return DistancesTo(Trinomials_Any(tempForces, designdomain),
                                        designdomain, CentroidPtCloud(tempForces));
            }
            else
            {
                // Planar domains fall back to binomials of any configuration.
                return ClosestPtCloudBinomial_Any(tempForces, designdomain);
            }
        }
        /// <summary>
        /// Inbetween triples are scored against the anchor-cloud centroid.
        /// </summary>
        private static List<ForceSet> ClosestPtCloudTrinomial_Inbetween(List<Force> tempForces, Domain designdomain)
        {
            // Distance to anchor ptsCloud centroid
            if (!designdomain.isPlanar)
            {
                // The centroid is recomputed from tempForces on this call.
                return DistancesTo(Trinomials_Inbetween(tempForces, designdomain),
                                        designdomain, CentroidPtCloud(tempForces));
            }
            else
            {
                // Planar domains fall back to Inbetween/Central binomials.
                return ClosestPtCloudBinomial_InbetweenCentral(tempForces, designdomain);
            }
        }
        /// <summary>
        /// Central triples are scored against the anchor-cloud centroid.
        /// </summary>
        private static List<ForceSet> ClosestPtCloudTrinomial_Central(List<Force> tempForces, Domain designdomain)
        {
            // Distance to anchor ptsCloud centroid
            if (!designdomain.isPlanar)
            {
                // The centroid is recomputed from tempForces on this call.
                return DistancesTo(Trinomials_Central(tempForces, designdomain),
                                        designdomain, CentroidPtCloud(tempForces));
            }
            else
            {
                // Planar domains fall back to Inbetween/Central binomials.
                return ClosestPtCloudBinomial_InbetweenCentral(tempForces, designdomain);
            }
        }
        /// <summary>
        /// Peripheral triples are scored against the anchor-cloud centroid.
        /// </summary>
        private static List<ForceSet> ClosestPtCloudTrinomial_Peripheral(List<Force> tempForces, Domain designdomain)
        {
            // Distance to anchor ptsCloud centroid
            if (!designdomain.isPlanar)
            {
                // The centroid is recomputed from tempForces on this call.
                return DistancesTo(Trinomials_Peripheral(tempForces, designdomain),
                                        designdomain, CentroidPtCloud(tempForces));
            }
            else
            {
                // Planar domains fall back to Peripheral binomials.
                return ClosestPtCloudBinomial_Peripheral(tempForces, designdomain);
            }
        }

        // Furthest to ptCloud select functions
        private static List<ForceSet> FurthestPtCloudMonomial(List<Force> tempForces, Domain designdomain)
        {
            // Distance to anchor ptsCloud centroid
            List<ForceSet> selected = DistancesTo(Monomials(tempForces, designdomain),
                                        designdomain, CentroidPtCloud(tempForces));
            // Monomials furthest from the cloud centroid come first.
            selected.Reverse();
            return selected;
        }
        /// <summary>
        /// Pairs whose triangle with the cloud centroid is largest come first.
        /// </summary>
        private static List<ForceSet> FurthestPtCloudBinomial_Any(List<Force> tempForces, Domain designdomain)
        {
            // Distance to anchor ptsCloud centroid
            List<ForceSet> selected = DistancesTo(Binomials_Any(tempForces, designdomain),
                                        designdomain, CentroidPtCloud(tempForces));
            // The ascending list is flipped.
            selected.Reverse();
            return selected;
        }
        /// <summary>
        /// Inbetween/Central pairs, descending.
        /// </summary>
        private static List<ForceSet> FurthestPtCloudBinomial_InbetweenCentral(List<Force> tempForces, Domain designdomain)
        {
            // Distance to anchor ptsCloud centroid
            List<ForceSet> selected = DistancesTo(Binomials_InbetweenCentral(tempForces, designdomain),
                                        designdomain, CentroidPtCloud(tempForces));
            // The ascending list is flipped.
            selected.Reverse();
            return selected;
        }
        /// <summary>
        /// Reachable pairs, descending.
        /// </summary>
        private static List<ForceSet> FurthestPtCloudBinomial_Peripheral(List<Force> tempForces, Domain designdomain)
        {
            // Distance to anchor ptsCloud centroid
            List<ForceSet> selected = DistancesTo(Binomials_Peripheral(tempForces, designdomain),
                                        designdomain, CentroidPtCloud(tempForces));
            // The ascending list is flipped.
            selected.Reverse();
            return selected;
        }
        /// <summary>
        /// The descending cloud ranking applies only to spatial domains.
        /// </summary>
        private static List<ForceSet> FurthestPtCloudTrinomial_Any(List<Force> tempForces, Domain designdomain)
        {
            // Distance to anchor ptsCloud centroid
            if (!designdomain.isPlanar)
            {
                // Degenerate polygons are dropped before the list is flipped.
                List<ForceSet> selected = DistancesTo(Trinomials_Any(tempForces, designdomain),
                                            designdomain, CentroidPtCloud(tempForces));
                // The ascending list is flipped.
                selected.Reverse();
                return selected;
            }
            else
            {
                // Planar domains fall back to binomials of any configuration.
                return FurthestPtCloudBinomial_Any(tempForces, designdomain);
            }
        }
        /// <summary>
        /// Inbetween triples, descending.
        /// </summary>
        private static List<ForceSet> FurthestPtCloudTrinomial_Inbetween(List<Force> tempForces, Domain designdomain)
        {
            // Distance to anchor ptsCloud centroid
            if (!designdomain.isPlanar)
            {
                // Degenerate polygons are dropped before the list is flipped.
                List<ForceSet> selected = DistancesTo(Trinomials_Inbetween(tempForces, designdomain),
                                            designdomain, CentroidPtCloud(tempForces));
                // The ascending list is flipped.
                selected.Reverse();
                return selected;
            }
            else
            {
                // Planar domains fall back to Inbetween/Central binomials.
                return FurthestPtCloudBinomial_InbetweenCentral(tempForces, designdomain);
            }
        }
        /// <summary>
        /// Central triples, descending.
        /// </summary>
        private static List<ForceSet> FurthestPtCloudTrinomial_Central(List<Force> tempForces, Domain designdomain)
        {
            // Distance to anchor ptsCloud centroid
            if (!designdomain.isPlanar)
            {
                // Degenerate polygons are dropped before the list is flipped.
                List<ForceSet> selected = DistancesTo(Trinomials_Central(tempForces, designdomain),
                                            designdomain, CentroidPtCloud(tempForces));
                // The ascending list is flipped.
                selected.Reverse();
                return selected;
            }
            else
            {
                // Planar domains fall back to Inbetween/Central binomials.
                return FurthestPtCloudBinomial_InbetweenCentral(tempForces, designdomain);
            }
        }
        /// <summary>
        /// Peripheral triples, descending.
        /// </summary>
        private static List<ForceSet> FurthestPtCloudTrinomial_Peripheral(List<Force> tempForces, Domain designdomain)
        {
            // Distance to anchor ptsCloud centroid
            if (!designdomain.isPlanar)
            {
                // Degenerate polygons are dropped before the list is flipped.
                List<ForceSet> selected = DistancesTo(Trinomials_Peripheral(tempForces, designdomain),
                                            designdomain, CentroidPtCloud(tempForces));
                // The ascending list is flipped.
                selected.Reverse();
                return selected;
            }
            else
            {
                // Planar domains fall back to Peripheral binomials.
                return FurthestPtCloudBinomial_Peripheral(tempForces, designdomain);
            }
        }

        // Closest to Boundary select functions
        private static List<ForceSet> ClosestBoundaryMonomial(List<Force> tempForces, Domain designdomain)
        {
            // Distance to points on closed polyline boundary
            return DistancesToBoundary(Monomials(tempForces, designdomain), designdomain);
        }
        /// <summary>
        /// Boundary distances are not rounded, unlike the centroid scores. Near-equal values do not
        /// tie.
        /// </summary>
        private static List<ForceSet> ClosestBoundaryBinomial_Any(List<Force> tempForces, Domain designdomain)
        {
            // Distance to points on closed polyline boundary
            return DistancesToBoundary(Binomials_Any(tempForces, designdomain), designdomain);
        }
        /// <summary>
        /// The first anchor's boundary distance decides the order, and the second only breaks ties.
        /// </summary>
        private static List<ForceSet> ClosestBoundaryBinomial_InbetweenCentral(List<Force> tempForces, Domain designdomain)
        {
            // Distance to points on closed polyline boundary
            return DistancesToBoundary(Binomials_InbetweenCentral(tempForces, designdomain), designdomain);
        }
        /// <summary>
        /// The boundary ranking is applied to reachable pairs.
        /// </summary>
        private static List<ForceSet> ClosestBoundaryBinomial_Peripheral(List<Force> tempForces, Domain designdomain)
        {
            // Distance to points on closed polyline boundary
            return DistancesToBoundary(Binomials_Peripheral(tempForces, designdomain), designdomain);
        }
        /// <summary>
        /// Spatial triples are compared by a three-element distance vector.
        /// </summary>
        private static List<ForceSet> ClosestBoundaryTrinomial_Any(List<Force> tempForces, Domain designdomain)
        {
            // Distance to points on closed polyline boundary
            if (!designdomain.isPlanar)
            {
                // No set is dropped here, unlike the area-based scores.
                return DistancesToBoundary(Trinomials_Any(tempForces, designdomain), designdomain);
            }
            else
            {
                // Planar domains fall back to binomials of any configuration.
                return ClosestBoundaryBinomial_Any(tempForces, designdomain);
            }
        }
        /// <summary>
        /// Inbetween triples are ranked by boundary distance.
        /// </summary>
        private static List<ForceSet> ClosestBoundaryTrinomial_Inbetween(List<Force> tempForces, Domain designdomain)
        {
            // Distance to points on closed polyline boundary
            if (!designdomain.isPlanar)
            {
                // The first anchor's distance leads the comparison.
                return DistancesToBoundary(Trinomials_Inbetween(tempForces, designdomain), designdomain);
            }
            else
            {
                // Planar domains fall back to Inbetween/Central binomials.
                return ClosestBoundaryBinomial_InbetweenCentral(tempForces, designdomain);
            }
        }
        /// <summary>
        /// Each rotation of a Central triple leads with a different anchor, so the three rank
        /// differently.
        /// </summary>
        private static List<ForceSet> ClosestBoundaryTrinomial_Central(List<Force> tempForces, Domain designdomain)
        {
            // Distance to points on closed polyline boundary
            if (!designdomain.isPlanar)
            {
                // The first anchor's distance leads the comparison.
                return DistancesToBoundary(Trinomials_Central(tempForces, designdomain), designdomain);
            }
            else
            {
                // Planar domains fall back to Inbetween/Central binomials.
                return ClosestBoundaryBinomial_InbetweenCentral(tempForces, designdomain);
            }
        }
        /// <summary>
        /// Peripheral triples are ranked by boundary distance.
        /// </summary>
        private static List<ForceSet> ClosestBoundaryTrinomial_Peripheral(List<Force> tempForces, Domain designdomain)
        {
            // Distance to points on closed polyline boundary
            if (!designdomain.isPlanar)
            {
                // The first anchor's distance leads the comparison.
                return DistancesToBoundary(Trinomials_Peripheral(tempForces, designdomain), designdomain);
            }
            else
            {
                // Planar domains fall back to Peripheral binomials.
                return ClosestBoundaryBinomial_Peripheral(tempForces, designdomain);
            }
        }
        // Furthest to Boundary select functions
        private static List<ForceSet> FurthestBoundaryMonomial(List<Force> tempForces, Domain designdomain)
        {
            // Distance to points on closed polyline boundary
            List<ForceSet> selected = DistancesToBoundary(Monomials(tempForces, designdomain), designdomain);
            // The anchor furthest from the boundary comes first.
            selected.Reverse();
            return selected;
        }
        /// <summary>
        /// Flipped lexicographic order, so the largest first-anchor distance leads.
        /// </summary>
        private static List<ForceSet> FurthestBoundaryBinomial_Any(List<Force> tempForces, Domain designdomain)
        {
            // Distance to points on closed polyline boundary
            List<ForceSet> selected = DistancesToBoundary(Binomials_Any(tempForces, designdomain), designdomain);
            // The ascending list is flipped.
            selected.Reverse();
            return selected;
        }
        /// <summary>
        /// Inbetween/Central pairs, descending.
        /// </summary>
        private static List<ForceSet> FurthestBoundaryBinomial_InbetweenCentral(List<Force> tempForces, Domain designdomain)
        {
            // Distance to points on closed polyline boundary
            List<ForceSet> selected = DistancesToBoundary(Binomials_InbetweenCentral(tempForces, designdomain),
                                            designdomain);
            // The ascending list is flipped.
            selected.Reverse();
            return selected;
        }
        /// <summary>
        /// Reachable pairs, descending.
        /// </summary>
        private static List<ForceSet> FurthestBoundaryBinomial_Peripheral(List<Force> tempForces, Domain designdomain)
        {
            // Distance to points on closed polyline boundary
            List<ForceSet> selected = DistancesToBoundary(Binomials_Peripheral(tempForces, designdomain),
                                            designdomain);
            // The ascending list is flipped.
            selected.Reverse();
            return selected;
        }
        /// <summary>
        /// The descending boundary ranking applies only to spatial domains.
        /// </summary>
        private static List<ForceSet> FurthestBoundaryTrinomial_Any(List<Force> tempForces, Domain designdomain)
        {
            // Distance to points on closed polyline boundary
            if (!designdomain.isPlanar)
            {
                // Ascending by distance vector, then flipped.
                List<ForceSet> selected = DistancesToBoundary(Trinomials_Any(tempForces, designdomain),
                                                designdomain);
                // The ascending list is flipped.
                selected.Reverse();
                return selected;
            }
            else
            {
                // Planar domains fall back to binomials of any configuration.
                return FurthestBoundaryBinomial_Any(tempForces, designdomain);
            }
        }

        /// <summary>
        /// Inbetween triples, descending.
        /// </summary>
        private static List<ForceSet> FurthestBoundaryTrinomial_Inbetween(List<Force> tempForces, Domain designdomain)
        {
            // Distance to points on closed polyline boundary
            if (!designdomain.isPlanar)
            {
                // Ascending by distance vector, then flipped.
                List<ForceSet> selected = DistancesToBoundary(Trinomials_Inbetween(tempForces, designdomain),
                                                designdomain);
                // The ascending list is flipped.
                selected.Reverse();
                return selected;
            }
            else
            {
                // Planar domains fall back to Inbetween/Central binomials.
                return  FurthestBoundaryBinomial_InbetweenCentral(tempForces, designdomain);
            }
        }
        /// <summary>
        /// Central triples, descending.
        /// </summary>
        private static List<ForceSet> FurthestBoundaryTrinomial_Central(List<Force> tempForces, Domain designdomain)
        {
            // Distance to points on closed polyline boundary
            if (!designdomain.isPlanar)
            {
                // Ascending by distance vector, then flipped.
                List<ForceSet> selected = DistancesToBoundary(Trinomials_Central(tempForces, designdomain),
                                                designdomain);
                // The ascending list is flipped.
                selected.Reverse();
                return selected;
            }
            else
            {
                // Planar domains fall back to Inbetween/Central binomials.
                return FurthestBoundaryBinomial_InbetweenCentral(tempForces, designdomain);
            }
        }
        /// <summary>
        /// Peripheral triples, descending.
        /// </summary>
        private static List<ForceSet> FurthestBoundaryTrinomial_Peripheral(List<Force> tempForces, Domain designdomain)
        {
            // Distance to points on closed polyline boundary
            if (!designdomain.isPlanar)
            {
                // Ascending by distance vector, then flipped.
                List<ForceSet> selected = DistancesToBoundary(Trinomials_Peripheral(tempForces, designdomain),
                                                designdomain);
                // The ascending list is flipped.
                selected.Reverse();
                return selected;
            }
            else
            {
                // Planar domains fall back to Peripheral binomials.
                return FurthestBoundaryBinomial_Peripheral(tempForces, designdomain);
            }
        }

        #region LIST OF FORCE SETS
        /// <summary>
        /// Creates a new list of valid monomial forces based on all possible combinations from the temporary forces 
        /// available. All generated force sets depend on the <see cref="Domain"/> of forces.
        /// </summary>
        /// <param name="tempForces">List of temporary forces to compute all such combinations.</param>
        /// <param name="designdomain">The design domain of forces as an extra input criteria.</param>
        /// <returns>A complete list of monomial <see cref="ForceSet"/> to select forces.</returns>
        private static List<ForceSet> Monomials(List<Force> tempForces, Domain designdomain)
        {
            // One set per force, in input order. An empty input yields an empty list.
            List<ForceSet> selected = new List<ForceSet>();
            int totalForces = tempForces.Count;
            // The guard only skips the loop. An empty list is returned either way.
            if (totalForces > 0)
            {
                for (int i = 0; i < totalForces; ++i)
                {
                    // First force and anchor points
                    Force f1 = tempForces[i];

                    // Force instance Monomial
                    selected.Add(new ForceSet(f1, designdomain));
                }
            }

            return selected;
        }

        /// <summary>
        /// Creates a new list of valid binomial forces based on all possible combinations from the temporary forces available.
        /// All generated force sets enable both the <see cref="TopologicalConfiguration.Inbetween"/> and <see cref="TopologicalConfiguration.Peripheral"/>
        /// setups, ensuring also the reachibility between anchor points.
        /// </summary>
        /// <param name="tempForces">List of temporary forces to compute all such combinations.</param>
        /// <param name="designdomain">The design domain of forces as an extra input criteria.</param>
        /// <returns>A complete list of binomial <see cref="ForceSet"/> to select forces.</returns>
        private static List<ForceSet> Binomials_Any(List<Force> tempForces, Domain designdomain)
        {
            // Each unordered pair yields both orderings, because the set's point order matters.
            // Example: 3 forces give 3 pairs, 6 Inbetween sets, and up to 6 Peripheral sets.
            List<ForceSet> selected = new List<ForceSet>();
            int totalForces = tempForces.Count;
            // Fewer than two forces yield an empty list.
            if (totalForces > 1)
            {
                for (int i = 0; i < totalForces - 1; ++i)
                {
                    // First force and anchor points
                    Force f1 = tempForces[i];

                    // Starting j at i + 1 visits each unordered pair once. A force is never paired
                    // with itself.
                    for (int j = i + 1; j < totalForces; ++j)
                    {
                        // Second force and anchor points
                        Force f2 = tempForces[j];

                        // Force instance binomial by default
                        selected.Add(new ForceSet(f1, f2, designdomain, TopologicalConfiguration.Inbetween));

                        // Force instances nearest reversed order
                        selected.Add(new ForceSet(f2, f1, designdomain, TopologicalConfiguration.Inbetween));

                        // Force instances relating the Peripheral configuration if the points are compatible
                        if (designdomain.IsPtReachable(f1.Anchor.Coord, f2.Anchor.Coord))
                        {
                            // Peripheral sets are added only when the two anchors are reachable
                            // from each other. Inbetween sets are added without that test.
                            selected.Add(new ForceSet(f1, f2, designdomain, TopologicalConfiguration.Peripheral));
                            selected.Add(new ForceSet(f2, f1, designdomain, TopologicalConfiguration.Peripheral));
                        }
                    }
                }
            }

            return selected;
        }

        /// <summary>
        /// Creates a new list of valid binomial forces based on all possible combinations from the temporary forces available.
        /// All generated force sets enable run the <see cref="TopologicalConfiguration.Inbetween"/>
        /// setup.
        /// </summary>
        /// <param name="tempForces">List of temporary forces to compute all such combinations.</param>
        /// <param name="designdomain">The design domain of forces as an extra input criteria.</param>
        /// <returns>A complete list of binomial <see cref="ForceSet"/> to select forces.</returns>
        private static List<ForceSet> Binomials_InbetweenCentral(List<Force> tempForces, Domain designdomain)
        {
            // Every ordered pair is included with no reachability test: n forces give n·(n−1)
            // sets, so 4 forces give 12.
            List<ForceSet> selected = new List<ForceSet>();
            int totalForces = tempForces.Count;
            if (totalForces > 1)
            {
                for (int i = 0; i < totalForces - 1; ++i)
                {
                    // First force and anchor points
                    Force f1 = tempForces[i];

                    for (int j = i + 1; j < totalForces; ++j)
                    {
                        // Second force and anchor points
                        Force f2 = tempForces[j];

                        // Both orders are added because the first and second positions play
                        // different roles in later scoring.
                        selected.Add(new ForceSet(f1, f2, designdomain, TopologicalConfiguration.Inbetween));
                        selected.Add(new ForceSet(f2, f1, designdomain, TopologicalConfiguration.Inbetween));
                    }
                }
            }
            return selected;
        }

        /// <summary>
        /// Creates a new list of valid binomial forces based on all possible combinations from the temporary forces available.
        /// All generated force sets enable run the <see cref="TopologicalConfiguration.Peripheral"/>
        /// setup, ensuring also the reachibility between anchor points.
        /// </summary>
        /// <param name="tempForces">List of temporary forces to compute all such combinations.</param>
        /// <param name="designdomain">The design domain of forces as an extra input criteria.</param>
        /// <returns>A complete list of binomial <see cref="ForceSet"/> to select forces.</returns>
        private static List<ForceSet> Binomials_Peripheral(List<Force> tempForces, Domain designdomain)
        {
            // Only reachable pairs are included, in both orders.
            List<ForceSet> selected = new List<ForceSet>();
            int totalForces = tempForces.Count;
            // Fewer than two forces yield an empty list.
            if (totalForces > 1)
            {
                for (int i = 0; i < totalForces - 1; ++i)
                {
                    // First force and anchor points
                    Force f1 = tempForces[i];

                    for (int j = i + 1; j < totalForces; ++j)
                    {
                        // Second force and anchor points
                        Force f2 = tempForces[j];

                        // Force instance Peripheral if the points are compatible
                        if (designdomain.IsPtReachable(f1.Anchor.Coord, f2.Anchor.Coord))
                        {
                            // Reachability is tested once per unordered pair and applies to both
                            // orders.
                            selected.Add(new ForceSet(f1, f2, designdomain, TopologicalConfiguration.Peripheral));
                            selected.Add(new ForceSet(f2, f1, designdomain, TopologicalConfiguration.Peripheral));
                        }
                    }
                }
            }
            return selected;
        }

        /// <summary>
        /// Creates a new list of valid trinomial forces based on all possible combinations from the temporary forces available.
        /// All generated force sets enable all known currently implemented trinomial topological configurations.
        /// The configurations are <see cref="TopologicalConfiguration.Inbetween"/>, <see cref="TopologicalConfiguration.Peripheral"/>
        /// and <see cref="TopologicalConfiguration.Central"/>.
        /// </summary>
        /// <param name="tempForces">List of temporary forces to compute all such combinations.</param>
        /// <param name="designdomain">The design domain of forces as an extra input criteria.</param>
        /// <returns>A complete list of trinomial <see cref="ForceSet"/> to select forces.</returns>
        private static List<ForceSet> Trinomials_Any(List<Force> tempForces, Domain designdomain)
        {
            // Fewer than three forces give an empty list. Each triple can produce up to 3 Central,
            // 6 Peripheral and 6 Inbetween sets.
            List<ForceSet> selected = new List<ForceSet>();
            int totalForces = tempForces.Count;
            if (totalForces > 2)
            {
                // The loop bounds enumerate each triple i < j < k once.
                for (int i = 0; i < totalForces - 2; ++i)
                {
                    // First force and anchor point
                    Force f1 = tempForces[i];

                    for (int j = i + 1; j < totalForces - 1; ++j)
                    {
                        // Second force and anchor point
                        Force f2 = tempForces[j];

                        for (int k = j + 1; k < totalForces; ++k)
                        {
                            // Third force and anchor point
                            Force f3 = tempForces[k];

                            // Check if two options are reachable
                            bool option1 = designdomain.IsPtReachable(f1.Anchor.Coord, f2.Anchor.Coord);
                            // option1 tests f1–f2, option2 tests f2–f3, and option3 tests f1–f3.
                            bool option2 = designdomain.IsPtReachable(f2.Anchor.Coord, f3.Anchor.Coord);
                            bool option3 = designdomain.IsPtReachable(f1.Anchor.Coord, f3.Anchor.Coord);

                            // Force instance - Central combinations
                            selected.Add(new ForceSet(f1, f2, f3, designdomain, TopologicalConfiguration.Central));
                            // Central sets are the three rotations of a triple, with no
                            // reachability test. Reflections are not included.
                            selected.Add(new ForceSet(f2, f3, f1, designdomain, TopologicalConfiguration.Central));
                            selected.Add(new ForceSet(f3, f1, f2, designdomain, TopologicalConfiguration.Central));

                            // Force instance - Peripheral combinations
                            if (option1 && option2)
                            {
                                // A Peripheral chain needs both of its links reachable. Here the
                                // middle is f2, so f1–f2 and f2–f3 are checked.
                                selected.Add(new ForceSet(f1, f2, f3, designdomain, TopologicalConfiguration.Peripheral));
                                selected.Add(new ForceSet(f3, f2, f1, designdomain, TopologicalConfiguration.Peripheral));
                            }
                            if (option3 && option2)
                            {
                                // Here the middle is f3, so f1–f3 and f3–f2 are checked.
                                selected.Add(new ForceSet(f1, f3, f2, designdomain, TopologicalConfiguration.Peripheral));
                                selected.Add(new ForceSet(f2, f3, f1, designdomain, TopologicalConfiguration.Peripheral));
                            }
                            if (option1 && option3)
                            {
                                // Here the middle is f1, so f2–f1 and f1–f3 are checked.
                                selected.Add(new ForceSet(f2, f1, f3, designdomain, TopologicalConfiguration.Peripheral));
                                selected.Add(new ForceSet(f3, f1, f2, designdomain, TopologicalConfiguration.Peripheral));
                            }

                            // Force instance - Inbetween combinations
                            if (option2)
                            {
                                // An Inbetween set needs only the link between its second and
                                // third points. Here that is f2–f3, in either order.
                                selected.Add(new ForceSet(f1, f2, f3, designdomain, TopologicalConfiguration.Inbetween));
                                selected.Add(new ForceSet(f1, f3, f2, designdomain, TopologicalConfiguration.Inbetween));
                            }
                            if (option3)
                            {
                                // With f2 first, the bounded link is f1–f3.
                                selected.Add(new ForceSet(f2, f1, f3, designdomain, TopologicalConfiguration.Inbetween));
                                selected.Add(new ForceSet(f2, f3, f1, designdomain, TopologicalConfiguration.Inbetween));
                            }
                            if (option1)
                            {
                                // With f3 first, the bounded link is f1–f2.
                                selected.Add(new ForceSet(f3, f1, f2, designdomain, TopologicalConfiguration.Inbetween));
                                selected.Add(new ForceSet(f3, f2, f1, designdomain, TopologicalConfiguration.Inbetween));
                            }
                        }
                    }
                }
            }
            return selected;
        }

        /// <summary>
        /// Creates a new list of valid trinomial forces based on all possible combinations from the temporary forces available.
        /// All generated force sets enable run the <see cref="TopologicalConfiguration.Inbetween"/> setup, ensuring also the reachibility between 
        /// anchor points.
        /// </summary>
        /// <param name="tempForces">List of temporary forces to compute all such combinations.</param>
        /// <param name="designdomain">The design domain of forces as an extra input criteria.</param>
        /// <returns>A complete list of trinomial <see cref="ForceSet"/> to select forces.</returns>
        private static List<ForceSet> Trinomials_Inbetween(List<Force> tempForces, Domain designdomain)
        {
            // Same enumeration and conditions as the Inbetween part of Trinomials_Any.
            List<ForceSet> selected = new List<ForceSet>();
            int totalForces = tempForces.Count;
            // Fewer than three forces yield an empty list.
            if (totalForces > 2)
            {
                for (int i = 0; i < totalForces - 2; ++i)
                {
                    // First force and anchor point
                    Force f1 = tempForces[i];

                    for (int j = i + 1; j < totalForces - 1; ++j)
                    {
                        // Second force and anchor point
                        Force f2 = tempForces[j];

                        for (int k = j + 1; k < totalForces; ++k)
                        {
                            // Third force and anchor point
                            Force f3 = tempForces[k];

                            // Check if two options are reachable
                            bool option1 = designdomain.IsPtReachable(f1.Anchor.Coord, f2.Anchor.Coord);
                            // option1 tests f1–f2, option2 tests f2–f3, and option3 tests f1–f3.
                            bool option2 = designdomain.IsPtReachable(f2.Anchor.Coord, f3.Anchor.Coord);
                            bool option3 = designdomain.IsPtReachable(f1.Anchor.Coord, f3.Anchor.Coord);

                            // Each reachable link admits the two sets whose last two points use
                            // it.
                            if (option2)
                            {
                                // Force instance - Inbetween combinations
                                selected.Add(new ForceSet(f1, f2, f3, designdomain, TopologicalConfiguration.Inbetween));
                                selected.Add(new ForceSet(f1, f3, f2, designdomain, TopologicalConfiguration.Inbetween));
                            }
                            if (option3)
                            {
                                selected.Add(new ForceSet(f2, f1, f3, designdomain, TopologicalConfiguration.Inbetween));
                                selected.Add(new ForceSet(f2, f3, f1, designdomain, TopologicalConfiguration.Inbetween));
                            }
                            if (option1)
                            {
                                selected.Add(new ForceSet(f3, f1, f2, designdomain, TopologicalConfiguration.Inbetween));
                                selected.Add(new ForceSet(f3, f2, f1, designdomain, TopologicalConfiguration.Inbetween));
                            }
                        }
                    }
                }
            }
            return selected;
        }

        /// <summary>
        /// Creates a new list of valid trinomial forces based on all possible combinations from the temporary forces available.
        /// All generated force sets enable run the <see cref="TopologicalConfiguration.Peripheral"/> setup, ensuring also the reachibility between
        /// anchor points.
        /// </summary>
        /// <param name="tempForces">List of temporary forces to compute all such combinations.</param>
        /// <param name="designdomain">The design domain of forces as an extra input criteria.</param>
        /// <returns>A complete list of trinomial <see cref="ForceSet"/> to select forces.</returns>
        private static List<ForceSet> Trinomials_Peripheral(List<Force> tempForces, Domain designdomain)
        {
            // Same enumeration and conditions as the Peripheral part of Trinomials_Any.
            List<ForceSet> selected = new List<ForceSet>();
            int totalForces = tempForces.Count;
            // Fewer than three forces yield an empty list.
            if (totalForces > 2)
            {
                for (int i = 0; i < totalForces - 2; ++i)
                {
                    // First force and anchor point
                    Force f1 = tempForces[i];

                    for (int j = i + 1; j < totalForces - 1; ++j)
                    {
                        // Second force and anchor point
                        Force f2 = tempForces[j];

                        for (int k = j + 1; k < totalForces; ++k)
                        {
                            // Third force and anchor point
                            Force f3 = tempForces[k];

                            // Check if two options are reachable
                            bool option1 = designdomain.IsPtReachable(f1.Anchor.Coord, f2.Anchor.Coord);
                            // option1 tests f1–f2, option2 tests f2–f3, and option3 tests f1–f3.
                            bool option2 = designdomain.IsPtReachable(f2.Anchor.Coord, f3.Anchor.Coord);
                            bool option3 = designdomain.IsPtReachable(f1.Anchor.Coord, f3.Anchor.Coord);

                            // Force instance - Peripheral combinations
                            if (option1 && option2)
                            {
                                // Each chain is added in both directions, for example f1→f2→f3 and
                                // f3→f2→f1.
                                selected.Add(new ForceSet(f1, f2, f3, designdomain, TopologicalConfiguration.Peripheral));
                                selected.Add(new ForceSet(f3, f2, f1, designdomain, TopologicalConfiguration.Peripheral));
                            }
                            if (option3 && option2)
                            {
                                selected.Add(new ForceSet(f1, f3, f2, designdomain, TopologicalConfiguration.Peripheral));
                                selected.Add(new ForceSet(f2, f3, f1, designdomain, TopologicalConfiguration.Peripheral));
                            }
                            if (option1 && option3)
                            {
                                selected.Add(new ForceSet(f2, f1, f3, designdomain, TopologicalConfiguration.Peripheral));
                                selected.Add(new ForceSet(f3, f1, f2, designdomain, TopologicalConfiguration.Peripheral));
                            }
                        }
                    }
                }
            }
            return selected;
        }

        /// <summary>
        /// Creates a new list of valid trinomial forces based on all possible combinations from the temporary forces available.
        /// All generated force sets enable run the <see cref="TopologicalConfiguration.Central"/> setup.
        /// </summary>
        /// <param name="tempForces">List of temporary forces to compute all such combinations.</param>
        /// <param name="designdomain">The design domain of forces as an extra input criteria.</param>
        /// <returns>A complete list of trinomial <see cref="ForceSet"/> to select forces.</returns>
        private static List<ForceSet> Trinomials_Central(List<Force> tempForces, Domain designdomain)
        {
            // Exactly three rotations per triple: n forces give 3·C(n,3) sets, so 4 forces give
            // 12.
            List<ForceSet> selected = new List<ForceSet>();
            int totalForces = tempForces.Count;
            // Fewer than three forces yield an empty list.
            if (totalForces > 2)
            {
                for (int i = 0; i < totalForces - 2; ++i)
                {
                    // First force and anchor point
                    Force f1 = tempForces[i];

                    for (int j = i + 1; j < totalForces - 1; ++j)
                    {
                        // Second force and anchor point
                        Force f2 = tempForces[j];

                        for (int k = j + 1; k < totalForces; ++k)
                        {
                            // Third force and anchor point
                            Force f3 = tempForces[k];

                            selected.Add(new ForceSet(f1, f2, f3, designdomain, TopologicalConfiguration.Central));
                            selected.Add(new ForceSet(f2, f3, f1, designdomain, TopologicalConfiguration.Central));
                            selected.Add(new ForceSet(f3, f1, f2, designdomain, TopologicalConfiguration.Central));
                        }
                    }
                }
            }
            return selected;
        }

        /// <summary>
        /// Sorts the force sets by a single score, ascending, and then by the force set itself.
        /// </summary>
        /// <param name="dictionary">Dictionary of lengths vs. <see cref="ForceSet"/></param>
        /// <returns>A sorted list of force sets according to their score.</returns>
        private static List<ForceSet> SortBySingleScore(Dictionary<ForceSet, double> dictionary)
        {
            // Ascending by score. Equal scores fall back to ForceSetComparer, so ties resolve the
            // same way on every run.
            IOrderedEnumerable<KeyValuePair<ForceSet, double>> sortedByScore = dictionary
                    .OrderBy(item => item.Value)
                    .ThenBy(item => item.Key, new ForceSetComparer());

            // Scores are discarded. Only the ranked order is returned.
            return sortedByScore.Select(kvp => kvp.Key).ToList();
        }

        /// <summary>
        /// Sorts the force sets by a sequence of scores, ascending, and then by the force set itself.
        /// </summary>
        /// <param name="dictionary">Dictionary of lengths vs. <see cref="ForceSet"/> in case of multiple scores</param>
        /// <returns>A sorted list of force sets according to their scores.</returns>
        private static List<ForceSet> SortByMultipleScores(Dictionary<ForceSet, double[]> dictionary)
        {
            // The score arrays are compared element by element. Example: [1, 9] ranks before [2,
            // 0].
            IOrderedEnumerable<KeyValuePair<ForceSet, double[]>> sortedByScore = dictionary
                    .OrderBy(item => item.Value, new SequenceComparerGeneric<double>(null))
                    .ThenBy(item => item.Key, new ForceSetComparer());

            // Scores are discarded. Only the ranked order is returned.
            return sortedByScore.Select(kvp => kvp.Key).ToList();
        }

        /// <summary>
        /// Compute the spatial centroid point of the anchor points included in the collection of forces.
        /// </summary>
        /// <param name="tempForces">The list of previous <see cref="Force"/>.</param>
        /// <returns>A computed barycenter point.</returns>
        private static Point3d CentroidPtCloud(List<Force> tempForces)
        {
            // Sums the anchors and divides by the count. The input must hold at least one force
            // for the mean to be meaningful.
            Point3d centroid = new Point3d();
            for (int i = 0; i < tempForces.Count; i++)
            {
                centroid += tempForces[i].Anchor.Coord;
            }
            // Example: anchors (0,0,0) and (4,2,0) give (2,1,0).
            return centroid / tempForces.Count;
        }

        /// <summary>
        /// Sorts a list of potential force sets according to a maximum positive distance to a point.
        /// </summary>
        /// <param name="forceSets">List of potential force sets.</param>
        /// <param name="designdomain">The design domain of forces.</param>
        /// <param name="point">The reference point.</param>
        /// <returns>A sorted list of <see cref="ForceSet"/> depending on how far they are from an input <see cref="Rhino.Geometry.Point3d"/></returns>
        private static List<ForceSet> FurthermostDistanceTo(List<ForceSet> forceSets, Domain designdomain, Point3d point)
        {
            // A monomial score goes into the single-score dictionary, and multi-point scores go
            // into the complex one.
            Dictionary<ForceSet, double> selectedDictionary = new Dictionary<ForceSet, double>();
            Dictionary<ForceSet, double[]> selectedDictionaryComplex = new Dictionary<ForceSet, double[]>();

            foreach (ForceSet item in forceSets)
            {
                // Add Mono Binomial distances
                if (item.Type == ForceSetType.Monomial)
                {
                    // Dictionary.Add throws if two sets compare equal as keys. Each input set must
                    // therefore be distinct under ForceSet equality.
                    selectedDictionary.Add(item, AlgebraRoutines.Round(item.Point1.Coord.DistanceTo(point)));
                }
                else if (item.Type == ForceSetType.Binomial)
                {
                    // The primary key is the farther anchor, rounded to 4 decimals. The unrounded
                    // sum of distances then separates ties.
                    double maxDistance = new[] {AlgebraRoutines.Round(item.Point1.Coord.DistanceTo(point)),
                                                AlgebraRoutines.Round(item.Point2.Coord.DistanceTo(point)),}.Max();
                    // Example: distances 3 and 5 give the score [5, 8].
                    double includedDistances = (item.Point1.Coord.DistanceTo(point) + item.Point2.Coord.DistanceTo(point));
                    selectedDictionaryComplex.Add(item, new double[] { maxDistance, includedDistances });
                }
                else if (item.Type == ForceSetType.Trinomial && !designdomain.isPlanar)
                {
                    double maxDistance = new[] {AlgebraRoutines.Round(item.Point1.Coord.DistanceTo(point)),
                                                AlgebraRoutines.Round(item.Point2.Coord.DistanceTo(point)),
                                                AlgebraRoutines.Round(item.Point3.Coord.DistanceTo(point)),}.Max();
                    double includedDistances = (item.Point1.Coord.DistanceTo(point) + item.Point2.Coord.DistanceTo(point) +
                                                item.Point3.Coord.DistanceTo(point));
                    selectedDictionaryComplex.Add(item, new double[] { maxDistance, includedDistances });
                }
            }

            // Compute and sort force sets from minimum to maximum distance
            if (selectedDictionary.Count != 0)
            {
                // Only one dictionary is returned. A mixed list of monomials and multi-point sets
                // would lose its multi-point sets here.
                return SortBySingleScore(selectedDictionary);
            }
            else if (selectedDictionaryComplex.Count != 0)
            {
                return SortByMultipleScores(selectedDictionaryComplex);
            }
            else return new List<ForceSet>();
        }

        /// <summary>
        /// Sorts a list of potential force sets according to a minimum distance to a point.
        /// </summary>
        /// <param name="forceSets">List of potential force sets.</param>
        /// <param name="designdomain">The design domain of forces.</param>
        /// <param name="point">The reference point.</param>
        /// <returns>A sorted list of <see cref="ForceSet"/> depending on how close they are from an input <see cref="Rhino.Geometry.Point3d"/></returns>
        private static List<ForceSet> DistancesTo(List<ForceSet> forceSets, Domain designdomain, Point3d point)
        {
            Dictionary<ForceSet, double> selectedDictionary = new Dictionary<ForceSet, double>();

            foreach (ForceSet item in forceSets)
            {
                // Add Mono Binomial distances
                if (item.Type == ForceSetType.Monomial)
                {
                    // Monomials use the rounded point distance. Ties within 0.00005 are broken by
                    // the comparer.
                    selectedDictionary.Add(item, AlgebraRoutines.Round(item.Point1.Coord.DistanceTo(point)));
                }
                else if (item.Type == ForceSetType.Binomial)
                {
                    // A pair is scored by the area of the triangle it forms with the point, not by
                    // distance. A pair aligned with the point scores near zero.
                    double area = CompGeometry.AreaPolygon(new[] { item.Point1.Coord, item.Point2.Coord, point });
                    // Sets at or below tolerance are left out of the result entirely, so the
                    // output can be shorter than the input.
                    if (area > CompGeometry.Tolerance)
                    {
                        selectedDictionary.Add(item, AlgebraRoutines.Round(area));
                    }
                }
                else if (item.Type == ForceSetType.Trinomial && !designdomain.isPlanar)
                {
                    // Trinomials use the area of the four-point polygon, with the reference point
                    // last.
                    double area = CompGeometry.AreaPolygon(new[] { item.Point1.Coord, item.Point2.Coord, item.Point3.Coord, point});
                    if (area > CompGeometry.Tolerance)
                    {
                        selectedDictionary.Add(item, AlgebraRoutines.Round(area));
                    }
                }
            }

            // Compute and sort force sets from minimum to maximum distance
            if (selectedDictionary.Count != 0)
            {
                return SortBySingleScore(selectedDictionary);
            }
            else return new List<ForceSet>();
        }

        /// <summary>
        /// Sorts a list of potential force sets according to a minimum distance to a point.
        /// </summary>
        /// <param name="forceSets">List of potential force sets.</param>
        /// <param name="designdomain">The design domain of forces.</param>
        /// <param name="pt">The reference point.</param>
        /// <returns>A sorted list of <see cref="ForceSet"/> depending on the area they are from an input <see cref="Rhino.Geometry.Point3d"/></returns>
        private static List<ForceSet> AreasTo(List<ForceSet> forceSets, Domain designdomain, Point3d pt)
        {
            Dictionary<ForceSet, double> selectedDictionary = new Dictionary<ForceSet, double>();

            foreach (ForceSet item in forceSets)
            {
                // Add Mono Binomial distances
                if (item.Type == ForceSetType.Binomial)
                {
                    // Unlike DistancesTo, zero-area sets are kept and values are not rounded.
                    double area = CompGeometry.AreaPolygon(new[] { pt, item.Point1.Coord, item.Point2.Coord });
                    selectedDictionary.Add(item, area);
                }
                else if (item.Type == ForceSetType.Trinomial && !designdomain.isPlanar)
                {
                    double area = CompGeometry.AreaPolygon(new[] { pt, item.Point1.Coord, item.Point2.Coord, item.Point3.Coord });
                    selectedDictionary.Add(item, area);
                }
            }

            // Monomials and planar trinomials are ignored and never appear in the output.
            return SortBySingleScore(selectedDictionary);
        }

        /// <summary>
        /// Sorts a list of potential force sets according to a minimum distance to the boundary of the design domain.
        /// </summary>
        /// <param name="forceSets">List of potential force sets.</param>
        /// <param name="designdomain">The design domain of forces.</param>
        /// <returns>A sorted list of <see cref="ForceSet"/> depending on how close they are from the boundary.</returns>
        private static List<ForceSet> DistancesToBoundary(List<ForceSet> forceSets, Domain designdomain)
        {
            Dictionary<ForceSet, double> selectedDictionary = new Dictionary<ForceSet, double>();
            Dictionary<ForceSet, double[]> selectedDictionaryComplex = new Dictionary<ForceSet, double[]>();
            Dictionary<ForceSet, double[]> selectedDictionarySpatial = new Dictionary<ForceSet, double[]>();

            // Add Mono Binomial distances
            foreach (ForceSet item in forceSets)
            {
                if (item.Type == ForceSetType.Monomial)
                {
                    // Each anchor is measured to its own nearest boundary point.
                    var boundPt1 = designdomain.ClosestPtOnBoundary(item.Point1.Coord);
                    double distance = item.Point1.Coord.DistanceTo(boundPt1);
                    selectedDictionary.Add(item, distance);
                }
                else if (item.Type == ForceSetType.Binomial)
                {
                    // starting node displacement
                    var boundPt1 = designdomain.ClosestPtOnBoundary(item.Point1.Coord);

                    // target point displacement
                    var boundPt2 = designdomain.ClosestPtOnBoundary(item.Point2.Coord);

                    // Score per pair: [first anchor's boundary distance, second anchor's boundary
                    // distance]. Example: [0.5, 9] ranks before [1, 0].
                    selectedDictionaryComplex.Add(item, new double[] {   item.Point1.Coord.DistanceTo(boundPt1),
                                                                        item.Point2.Coord.DistanceTo(boundPt2)});
                }
                else if (item.Type == ForceSetType.Trinomial && !designdomain.isPlanar)
                {
                    // starting node displacement
                    var boundPt1 = designdomain.ClosestPtOnBoundary(item.Point1.Coord);

                    // middle node displacement
                    var boundPt2 = designdomain.ClosestPtOnBoundary(item.Point2.Coord);

                    // target point displacement
                    var boundPt3 = designdomain.ClosestPtOnBoundary(item.Point3.Coord);

                    // Trinomials use three distances in the set's point order.
                    selectedDictionarySpatial.Add(item, new double[] {  item.Point1.Coord.DistanceTo(boundPt1),
                                                                        item.Point2.Coord.DistanceTo(boundPt2),
                                                                        item.Point3.Coord.DistanceTo(boundPt3)});
                }
            }

            // Compute and sort force sets from minimum to maximum distance
            if (selectedDictionary.Count != 0)
            {
                // Only the first non-empty dictionary is sorted and returned.
                return SortBySingleScore(selectedDictionary);
            }
            else if (selectedDictionaryComplex.Count != 0)
            {
                return SortByMultipleScores(selectedDictionaryComplex);
            }
            else if (selectedDictionarySpatial.Count != 0)
            {
                return SortByMultipleScores(selectedDictionarySpatial);
            }
            else return new List<ForceSet>();
        }



        /// <summary>
        /// Sorts a list of potential force sets according to the magnitude of load.
        /// </summary>
        /// <param name="forceSets">List of potential force sets.</param>
        /// <param name="designdomain">The design domain of forces.</param>
        /// <returns>A sorted list of <see cref="ForceSet"/> depending the magnitudes of load.</returns>
        private static List<ForceSet> Magnitudes(List<ForceSet> forceSets, Domain designdomain)
        {
            Dictionary<ForceSet, double> selectedDictionary = new Dictionary<ForceSet, double>();
            Dictionary<ForceSet, double[]> selectedDictionaryComplex = new Dictionary<ForceSet, double[]>();
            Dictionary<ForceSet, double[]> selectedDictionarySpatial = new Dictionary<ForceSet, double[]>();

            // Add Mono Binomial force magnitudes
            foreach (ForceSet item in forceSets)
            {
                if (item.Type == ForceSetType.Monomial)
                {
                    // The raw signed magnitude is used, so negative magnitudes sort before
                    // positive ones.
                    selectedDictionary.Add(item, item.Force1.Magnitude);
                }
                else if (item.Type == ForceSetType.Binomial)
                {

                    // Example: magnitude vectors [2, 9] and [2, 4] sort as [2, 4] first.
                    selectedDictionaryComplex.Add(item, new double[] { item.Force1.Magnitude,
                                                                       item.Force2.Magnitude});
                }
                else if (item.Type == ForceSetType.Trinomial && !designdomain.isPlanar)
                {
                    // Planar trinomials are not scored.
                    selectedDictionarySpatial.Add(item, new double[] { item.Force1.Magnitude,
                                                                       item.Force2.Magnitude,
                                                                       item.Force3.Magnitude});
                }
            }

            // Compute and sort force sets from minimum to maximum magnitudes
            if (selectedDictionary.Count != 0)
            {
                // Only the first non-empty dictionary is sorted and returned.
                return SortBySingleScore(selectedDictionary);
            }
            else if (selectedDictionaryComplex.Count != 0)
            {
                return SortByMultipleScores(selectedDictionaryComplex);
            }
            else if (selectedDictionarySpatial.Count != 0)
            {
                return SortByMultipleScores(selectedDictionarySpatial);
            }
            else return new List<ForceSet>();
        }

        /// <summary>
        /// Sorts a list of potential force sets according to the label of their <see cref="Force"/> id
        /// </summary>
        /// <param name="forceSets">List of potential force sets.</param>
        /// <param name="designdomain">The design domain of forces.</param>
        /// <returns>A sorted list of <see cref="ForceSet"/> depending especifically on their id number.</returns>
        private static List<ForceSet> Oldness(List<ForceSet> forceSets, Domain designdomain)
        {
            Dictionary<ForceSet, double> selectedDictionary = new Dictionary<ForceSet, double>();
            Dictionary<ForceSet, double[]> selectedDictionaryComplex = new Dictionary<ForceSet, double[]>();
            Dictionary<ForceSet, double[]> selectedDictionarySpatial = new Dictionary<ForceSet, double[]>();

            // Add Mono Binomial force ids
            foreach (ForceSet item in forceSets)
            {
                if (item.Type == ForceSetType.Monomial)
                {
                    // The integer id is stored as a double score, so the ordering follows the
                    // numeric id.
                    selectedDictionary.Add(item, item.Force1.Id);
                }
                else if (item.Type == ForceSetType.Binomial)
                {

                    // Pair ids are ordered first by Force1's id, then by Force2's.
                    selectedDictionaryComplex.Add(item, new double[] { item.Force1.Id, item.Force2.Id});
                }
                else if (item.Type == ForceSetType.Trinomial && !designdomain.isPlanar)
                {
                    // Planar trinomials are not scored.
                    selectedDictionarySpatial.Add(item, new double[] { item.Force1.Id, item.Force2.Id, item.Force3.Id});
                }
            }

            // Compute and sort force sets from minimum to maximum ids
            if (selectedDictionary.Count != 0)
            {
                // Only the first non-empty dictionary is sorted and returned.
                return SortBySingleScore(selectedDictionary);
            }
            else if (selectedDictionaryComplex.Count != 0)
            {
                return SortByMultipleScores(selectedDictionaryComplex);
            }
            else if (selectedDictionarySpatial.Count != 0)
            {
                return SortByMultipleScores(selectedDictionarySpatial);
            }
            else return new List<ForceSet>();
        }

        /// <summary>
        /// Sorts a list of potential force sets with particular reference to their geometric disposition. Only used
        /// in Binomial cases for example.
        /// </summary>
        /// <param name="forceSets">List of potential force sets.</param>
        /// <param name="designdomain">The design domain of forces.</param>
        /// <returns>A sorted list of <see cref="ForceSet"/> depending on the proximity.</returns>
        private static List<ForceSet> Proximity(List<ForceSet> forceSets, Domain designdomain)
        {
            Dictionary<ForceSet, double> selectedDictionary = new Dictionary<ForceSet, double>();

            foreach (ForceSet item in forceSets)
            {
                // Add Binomial distances and Trinomial areas
                if (item.Type == ForceSetType.Binomial)
                {
                    // Uses the Force anchors rather than Point1/Point2. Monomials get no score and
                    // are dropped.
                    selectedDictionary.Add(item, AlgebraRoutines.Round(item.Force1.Anchor.Coord.DistanceTo(item.Force2.Anchor.Coord)));
                }
                else if (item.Type == ForceSetType.Trinomial && !designdomain.isPlanar)
                {
                    // A triangle area stands in for spacing with three loads. Near-collinear
                    // triples are dropped.
                    double area = CompGeometry.AreaPolygon(new[] { item.Force1.Anchor.Coord, 
                                                                    item.Force2.Anchor.Coord, 
                                                                    item.Force3.Anchor.Coord});
                    if (area > CompGeometry.Tolerance)
                    {
                        selectedDictionary.Add(item, AlgebraRoutines.Round(area));
                    }
                }
            }

            // Compute and sort force sets from minimum to maximum distance
            if (selectedDictionary.Count != 0)
            {
                return SortBySingleScore(selectedDictionary);
            }
            else return new List<ForceSet>();
        }

        /// <summary>
        /// Gerenates a list of force sets to run the different selection cases that do not depend on
        /// any specified selection rule. They are a particular kind of default selections of
        /// forces, in a way that it depends uniquely on available forces in input.
        /// </summary>
        /// <param name="tempForces">List of temporary forces.</param>
        /// <param name="designdomain">The design domain.</param>
        /// <returns>A default list of possible <see cref="ForceSet"/>.</returns>
        private static List<ForceSet> ByDefault(List<Force> tempForces, Domain designdomain)
        {
            // returns all planar or spatial force sets from temporal forces in the case the function
            // that controls this method runs out of suitable trinomial sets in spatial cases
            if (!designdomain.isPlanar)
            {
                // case spatial
                return AllSets_Spatial(tempForces, designdomain);
            }
            else
            {
                // case planar
                return AllSets_Planar(tempForces, designdomain);
            }
        }

        /// <summary>
        /// Generates a planar list of monomial and binomial force sets.
        /// </summary>
        /// <param name="tempForces">List of temporary forces.</param>
        /// <param name="designdomain">The design domain.</param>
        /// <returns>All monomials and binomials from a list of <see cref="Force"/> in input.</returns>
        private static List<ForceSet> AllSets_Planar(List<Force> tempForces, Domain designdomain)
        {
            // The planar pool is all monomials followed by all binomials, with no trinomials.
            var all = new List<ForceSet>();
            all.AddRange(Monomials(tempForces, designdomain));
            all.AddRange(Binomials_Any(tempForces, designdomain));

            return all;
        }

        /// <summary>
        /// Generates a spatial list of monomial, binomial and trinomial force sets.
        /// </summary>
        /// <param name="tempForces">List of temporary forces.</param>
        /// <param name="designdomain">The design domain.</param>
        /// <returns>All monomials, binomials and trinomials from a list of <see cref="Force"/> in input.</returns>
        private static List<ForceSet> AllSets_Spatial(List<Force> tempForces, Domain designdomain)
        {
            // The spatial pool adds all trinomials of every configuration after the monomials and
            // binomials.
            var all = new List<ForceSet>();
            all.AddRange(Monomials(tempForces, designdomain));
            all.AddRange(Binomials_Any(tempForces, designdomain));
            all.AddRange(Trinomials_Any(tempForces, designdomain));

            return all;
        }

        #endregion
    }

}
