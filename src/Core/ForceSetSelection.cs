/*
 * Describes how a set of forces is to be picked from a model, and turns that description into
 * concrete force sets. The fields hold a selection rule plus the parameters some rules read: a set
 * type, a topological configuration, a flip flag, a reference point and a seed. Each constructor
 * fills only the fields its rule needs, so the constructor chosen decides which nullable fields
 * hold values. GetForceSets takes the model's forces and design domain, hands them to the
 * RuleForceSelection method that matches the rule and may flip each resulting set; ToString builds
 * a readable label from the same fields.
 */
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Libra.Core
{
    public class ForceSetSelection
    {
        /// <summary>
        /// Left as Undefined, GetForceSets falls through to the switch's default case and returns
        /// whatever was collected before the switch.
        /// </summary>
        public ForceSelectionRule forceSelectionRule = ForceSelectionRule.Undefined;
        #region Strategies to define a new ForceSetSelection
        public ForceSetType forceSetType = ForceSetType.Undefined; //form finding is ment for funcoform structures
        public TopologicalConfiguration topologicalConfiguration = TopologicalConfiguration.Undefined;
        public ForceSet forceSet = new ForceSet(); //ForceSelectionRule.UseThisSet use this set independently of its form type or topological configuration
        public bool? flipForces; //Nullable type allows boolean to have an empty state
        public Point3d? referencedPoint = null;//for forceselectionrule : closest to a point.
        /// <summary>
        /// Null after the parameterless and point constructors, 0 after the first rule constructor,
        /// and the given seed after the second.
        /// </summary>
        public int? seedNumber;
        #endregion
        Random randomness;
        /// <summary>
        /// Leaves every nullable field null, so this instance only works with GetForceSets once
        /// forceSelectionRule and the fields that rule reads have been assigned.
        /// </summary>
        internal ForceSetSelection() { }
        /// <summary>
        /// GetForceSets returns this set as the only element of its list and returns before the
        /// flip step, so flipForces can stay null here.
        /// </summary>
        internal ForceSetSelection(ForceSet forceS)
        {
            this.forceSet = forceS;
            this.forceSelectionRule = ForceSelectionRule.UserSelectedSet;
        }
        /// <summary>
        /// The Random rule draws with seed 0.
        /// </summary>
        internal ForceSetSelection(ForceSelectionRule forceSrule, ForceSetType setType, TopologicalConfiguration topConf, bool flip = false)
        {
            // Sets flipForces and seedNumber, which GetForceSets reads with .Value on its rule
            // path.
            this.forceSelectionRule = forceSrule;
            this.forceSetType = setType;
            this.topologicalConfiguration = topConf;
            this.flipForces = flip;
            this.seedNumber = 0;
        }
        /// <summary>
        /// The caller's seed goes to seedNumber, which GetForceSets passes to the Random rule; r is
        /// kept in randomness.
        /// </summary>
        internal ForceSetSelection(ForceSelectionRule forceSrule, ForceSetType setType, TopologicalConfiguration topConf, Random r, int seed, bool flip = false)
        {
            this.forceSelectionRule = forceSrule;
            this.forceSetType = setType;
            this.topologicalConfiguration = topConf;
            this.flipForces = flip;
            this.seedNumber = seed;
            this.randomness = r;
        }
        internal ForceSetSelection(ForceSetType setType, TopologicalConfiguration topConf, Point3d pt, bool flip = false)
        {
            //The force selection will return best forces at specified type and topconf
            //closest to specified feature point relative to domain
            this.forceSelectionRule = ForceSelectionRule.ProximityToUserSelectedPoint;
            // GetForceSets reads referencedPoint.Value for this rule, so it must be set;
            // seedNumber stays null.
            this.referencedPoint = pt;
            this.forceSetType = setType;
            this.topologicalConfiguration = topConf;
            this.flipForces = flip;
        }
        internal ForceSetSelection(ForceSetSelection forceS_to_copy)
        {
            this.forceSelectionRule = forceS_to_copy.forceSelectionRule;
            this.forceSet = new ForceSet(forceS_to_copy.forceSet);
            // Point3d is a struct, so the coordinates are copied into a new value; a null point
            // stays null.
            if (forceS_to_copy.referencedPoint == null)
                this.referencedPoint = null;
            else { var p = forceS_to_copy.referencedPoint.Value; this.referencedPoint = new Point3d(p.X, p.Y, p.Z); }
            this.forceSetType = forceS_to_copy.forceSetType;
            this.topologicalConfiguration = forceS_to_copy.topologicalConfiguration;
            this.flipForces = forceS_to_copy.flipForces;
            this.seedNumber = forceS_to_copy.seedNumber;
            // Random is a reference type, so the copy and the source share one Random instance.
            this.randomness = forceS_to_copy.randomness;
        }
        /// <summary>
        /// Returns the force sets chosen by forceSelectionRule. The user-set and point rules return
        /// straight away; every other rule goes through the switch and then the optional flip.
        /// </summary>
        internal List<ForceSet> GetForceSets(ModelWithDomain model)
        {
            // Both lists and the domain come from the model on every call, so each call reflects
            // the model's current forces.
            List<Force> forces = model.ForceIdToObjects();
            Domain domain = model.Designdomain;
            //Implementation of different force selection rules
            if (forceSelectionRule == ForceSelectionRule.UserSelectedSet)
                return new List<ForceSet>() { forceSet };
            else if (forceSelectionRule == ForceSelectionRule.ProximityToUserSelectedPoint)
                return RuleForceSelection.CustomForceSelectionRule(forces, domain, forceSetType, topologicalConfiguration, referencedPoint.Value);
            else
            {
                List<ForceSet> output = new List<ForceSet>();
                // SetForces2Bar reports through its return value whether it built a bar set; only
                // then is that set added.
                if (RuleForceSelection.SetForces2Bar(forces, domain, out ForceSet bar))
                    //If domain.Load == 2 we set the load as a 2bar (mind the shape of the domain in the x,y directions)
                    //It creates one force set of type bar
                    output.Add(bar);
                // Each rule case assigns a new list to output, so the list returned is the one
                // produced by that RuleForceSelection method.
                switch (forceSelectionRule)
                {
                    case ForceSelectionRule.Random:
                        // seedNumber must be set for the Random rule, or .Value throws. The rule
                        // constructors set it; the parameterless one does not.
                        output = RuleForceSelection.Random(forces, forceSetType, topologicalConfiguration, domain, seedNumber.Value);
                        break;
                    case ForceSelectionRule.MinMagnitude:
                        output = RuleForceSelection.MinMagnitude(forces, forceSetType, topologicalConfiguration, domain);
                        break;
                    case ForceSelectionRule.MaxMagnitude:
                        output = RuleForceSelection.MaxMagnitude(forces, forceSetType, topologicalConfiguration, domain);
                        break;
                    case ForceSelectionRule.Oldest:
                        output = RuleForceSelection.Oldest(forces, forceSetType, topologicalConfiguration, domain);
                        break;
                    case ForceSelectionRule.Newest:
                        output = RuleForceSelection.Newest(forces, forceSetType, topologicalConfiguration, domain);
                        break;
                    case ForceSelectionRule.Closest:
                        output = RuleForceSelection.Closest(forces, forceSetType, topologicalConfiguration, domain);
                        break;
                    case ForceSelectionRule.Furthest:
                        output = RuleForceSelection.Furthest(forces, forceSetType, topologicalConfiguration, domain);
                        break;
                    case ForceSelectionRule.ClosestToDomainCentroid:
                        output = RuleForceSelection.ClosestCentroid(forces, forceSetType, topologicalConfiguration, domain);
                        break;
                    case ForceSelectionRule.FurthestToDomainCentroid:
                        output = RuleForceSelection.FurthestCentroid(forces, forceSetType, topologicalConfiguration, domain);
                        break;
                    case ForceSelectionRule.ClosestToPtCloud://to contact surf
                        output = RuleForceSelection.ClosestPtCloud(forces, forceSetType, topologicalConfiguration, domain);
                        break;
                    case ForceSelectionRule.FurthestToPtCloud://to contact surf
                        output = RuleForceSelection.FurthestPtCloud(forces, forceSetType, topologicalConfiguration, domain);
                        break;
                    case ForceSelectionRule.ClosestToBoundary:
                        output = RuleForceSelection.ClosestBoundary(forces, forceSetType, topologicalConfiguration, domain);
                        break;
                    case ForceSelectionRule.FurthestToBoundary:
                        output = RuleForceSelection.FurthestBoundary(forces, forceSetType, topologicalConfiguration, domain);
                        break;
                    // Undefined and any rule without a case end here, before the flip step,
                    // returning output as it stands after the bar check.
                    default:
                        return output;
                }
                // flipForces must hold a value here or .Value throws; the rule and point
                // constructors set it.
                if (flipForces.Value)
                {
                    List<ForceSet> outFlip = new List<ForceSet>();
                    foreach (var f in output)
                    {
                        // Each set is passed to ForceSet.FlipBinomial, and the results are kept in
                        // the same order as output.
                        outFlip.Add(ForceSet.FlipBinomial(f));
                    }
                    return outFlip;
                }
                else
                    return output;
            }
        }
        /// <summary>
        /// Builds a label from the rule, the set type and the topology, adding the seed for Random
        /// and the point for the proximity rule.
        /// </summary>
        public override string ToString()
        {
            string output2 = this.forceSelectionRule.ToString() + " force";
            // Only a monomial set gets the singular word "force", for example "MaxMagnitude forces
            // [..] topology: ..".
            if (this.forceSetType != ForceSetType.Monomial)
                output2 = output2 + "s";
            output2 = output2 + " [" + this.forceSetType.ToString() + "] topology: " + this.topologicalConfiguration.ToString();
            // For example, rule Random with type Monomial, topology Undefined and seed 3 gives
            // "Random force [Monomial] topology: Undefined seed: 3".
            if (this.forceSelectionRule == ForceSelectionRule.Random)
                return output2 + " seed: " + this.seedNumber.ToString();
            else if (this.forceSelectionRule == ForceSelectionRule.ProximityToUserSelectedPoint)
                return output2 + " proximity to: " + this.referencedPoint.ToString();
            else
                return output2;
        }
    }
}
