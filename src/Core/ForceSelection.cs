/*
 * Turns a stored selection setting (a rule, a force set type, a topological configuration, and
 * optionally a flip flag, a seed or a reference point) into concrete force sets drawn from a
 * model. Each constructor fills in only the fields its kind of selection needs. GetForceSets is
 * the single entry point that reads them. It returns the stored set for a user selection, asks
 * RuleForceSelection for every other rule, and swaps the two forces of binomial sets when flipping
 * is on.
 */
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace Libra.Core
{
  /// <summary>
  /// Represents the selection of a force or forces for the execution of the transformation.
  /// </summary>
  public class ForceSelection
  {
    /// <summary> Rule for force selection. </summary>
    public ForceSelectionRule forceSelectionRule = ForceSelectionRule.Undefined;

    /// <summary>
    /// Left null by the ForceSet constructor. GetForceSets reads its Value only on the proximity
    /// and rule-based paths, and that constructor never reaches them because it sets
    /// UserSelectedSet.
    /// </summary>
    public System.Nullable<bool> flipForces;

    /// <summary>
    /// Set only by the seeded constructor. The Random rule passes its Value to
    /// RuleForceSelection.Random, and ToString prints it for that rule.
    /// </summary>
    public System.Nullable<int> seedNumber;

    /// <summary>
    /// Built from the seed in the seeded constructor. The copy constructor assigns the same Random
    /// instance rather than creating a new one, so a copy and its source share one generator.
    /// </summary>
    private System.Random randomness;

    /// <summary> Type of force(s) to be selectcted. </summary>
    public ForceSetType forceSetType = ForceSetType.Undefined;

    /// <summary> Selected topological configuration for the force or forces. </summary>
    public TopologicalConfiguration topologicalConfiguration = TopologicalConfiguration.Undefined;

    /// <summary> Selected ForceSet when user selects a force/forces to be transformed. </summary>
    public ForceSet forceSet = new ForceSet();

    /// <summary> Reference point for custom force selection rules. </summary>
    public System.Nullable<Point3d> referencedPoint = new System.Nullable<Point3d>();

    /// <summary>
    /// Takes type and configuration from the given set itself, so IsNull is false whenever that
    /// set's own type and configuration are defined.
    /// </summary>
    internal ForceSelection(ForceSet forceS)
    {
      this.forceSet = forceS;
      this.forceSelectionRule = ForceSelectionRule.UserSelectedSet;
      this.forceSetType = forceSet.Type;
      this.topologicalConfiguration = forceSet.Configuration;
    }

    /// <summary>
    /// Rule-based selection without a seed, so seedNumber stays null and randomness is not created.
    /// </summary>
    internal ForceSelection(ForceSelectionRule forceSrule, ForceSetType setType, TopologicalConfiguration topConf, bool flip = false)
    {
      this.forceSelectionRule = forceSrule;
      this.forceSetType = setType;
      this.topologicalConfiguration = topConf;
      this.flipForces = flip;
    }

    /// <summary>
    /// Seeded variant used for the Random rule, whose dispatch in GetForceSets needs seedNumber to
    /// have a value.
    /// </summary>
    internal ForceSelection(ForceSelectionRule forceSrule, ForceSetType setType, TopologicalConfiguration topConf, int seed, bool flip = false)
    {
      this.forceSelectionRule = forceSrule;
      this.forceSetType = setType;
      this.topologicalConfiguration = topConf;
      this.flipForces = flip;
      this.seedNumber = seed;
      randomness = new Random(seed);
    }

    /// <summary>
    /// Always sets the proximity rule; the point is required because GetForceSets reads
    /// referencedPoint.Value on that path.
    /// </summary>
    internal ForceSelection(ForceSetType setType, TopologicalConfiguration topConf, Point3d pt, bool flip = false)
    {
      this.forceSelectionRule = ForceSelectionRule.ProximityToUserSelectedPoint;
      this.referencedPoint = pt;
      this.forceSetType = setType;
      this.topologicalConfiguration = topConf;
      this.flipForces = flip;
    }

    /// <summary>
    /// Deep-copies the stored set through ForceSet's copy constructor and rebuilds the reference
    /// point from its coordinates. A null point stays null.
    /// </summary>
    internal ForceSelection(ForceSelection forceS_to_copy)
    {
      this.forceSelectionRule = forceS_to_copy.forceSelectionRule;
      this.forceSet = new ForceSet(forceS_to_copy.forceSet);
      if (forceS_to_copy.referencedPoint == null)
      {
        this.referencedPoint = null;
      }
      else
      {
        Point3d temporal_copy = forceS_to_copy.referencedPoint.Value;
        this.referencedPoint = new Point3d(temporal_copy.X, temporal_copy.Y, temporal_copy.Z);
      }
      this.forceSetType = forceS_to_copy.forceSetType;
      this.topologicalConfiguration = forceS_to_copy.topologicalConfiguration;
      this.flipForces = forceS_to_copy.flipForces;
      this.seedNumber = forceS_to_copy.seedNumber;
      this.randomness = forceS_to_copy.randomness;
    }

    /// <summary>
    /// True when any one of rule, set type or configuration is still Undefined, which is the state
    /// the field initialisers start in.
    /// </summary>
    internal bool IsNull()
    {
      return forceSelectionRule == ForceSelectionRule.Undefined || forceSetType == ForceSetType.Undefined || topologicalConfiguration == TopologicalConfiguration.Undefined;
    }

    /// <summary>
    /// Gets all selected forceset(s) given this ForceSelection.
    /// </summary>
    /// <param name="model">The target model.</param>
    /// <returns>List of ForceSets that matches this ForceSelection</returns>
    internal List<ForceSet> GetForceSets(Model model)
    {
      // Forces and design domain are gathered before the rule check, even though the user-selected
      // path returns without using them.
      List<Force> target_model_forces = model.ForceIdToObjects();
      Domain directional_domain = model.DesignDomain;

      if (forceSelectionRule == ForceSelectionRule.UserSelectedSet)
      {
        return new List<ForceSet>() { this.forceSet };
      }

      else if (forceSelectionRule == ForceSelectionRule.ProximityToUserSelectedPoint)
      {
        // Relies on referencedPoint, which only the point constructor sets.
        List<ForceSet> forceSets = RuleForceSelection.CustomForceSelectionRule(target_model_forces, directional_domain, this.forceSetType, this.topologicalConfiguration, this.referencedPoint.Value);
        // Flipping is applied per returned set. Only binomial sets change; _flipBinomial passes
        // other types through unchanged.
        if (this.flipForces.Value)
        {
          List<ForceSet> flip_set = new List<ForceSet>();
          foreach (ForceSet candidateToFlip in forceSets)
          {
            flip_set.Add(_flipBinomial(candidateToFlip));
          }
          return flip_set;
        }
        else
          return forceSets;
      }

      else
      {
        // Starts empty so the default branch can return an empty list without flipping.
        List<ForceSet> selection = new List<ForceSet>();

        switch (forceSelectionRule)
        {
          case ForceSelectionRule.Random:
            selection = RuleForceSelection.Random(target_model_forces, this.forceSetType, this.topologicalConfiguration, directional_domain, this.seedNumber.Value);
            break;
          case ForceSelectionRule.MinMagnitude:
            selection = RuleForceSelection.MinMagnitude(target_model_forces, this.forceSetType, this.topologicalConfiguration, directional_domain);
            break;
          case ForceSelectionRule.MaxMagnitude:
            selection = RuleForceSelection.MaxMagnitude(target_model_forces, this.forceSetType, this.topologicalConfiguration, directional_domain);
            break;
          case ForceSelectionRule.Oldest:
            selection = RuleForceSelection.Oldest(target_model_forces, this.forceSetType, this.topologicalConfiguration, directional_domain);
            break;
          case ForceSelectionRule.Newest:
            selection = RuleForceSelection.Newest(target_model_forces, this.forceSetType, this.topologicalConfiguration, directional_domain);
            break;
          // This rule receives only the forces and the configuration, not the set type or the
          // domain.
          case ForceSelectionRule.Oldest_Newest_Bi:
            selection = RuleForceSelection.Oldest_Newest_Bi(target_model_forces, this.topologicalConfiguration);
            break;
          case ForceSelectionRule.Closest:
            selection = RuleForceSelection.Closest(target_model_forces, this.forceSetType, this.topologicalConfiguration, directional_domain);
            break;
          case ForceSelectionRule.Furthest:
            selection = RuleForceSelection.Furthest(target_model_forces, this.forceSetType, this.topologicalConfiguration, directional_domain);
            break;
          case ForceSelectionRule.ClosestToDomainCentroid:
            selection = RuleForceSelection.ClosestCentroid(target_model_forces, this.forceSetType, this.topologicalConfiguration, directional_domain);
            break;
          case ForceSelectionRule.FurthestToDomainCentroid:
            selection = RuleForceSelection.FurthestCentroid(target_model_forces, this.forceSetType, this.topologicalConfiguration, directional_domain);
            break;
          case ForceSelectionRule.ClosestToPtCloud:
            selection = RuleForceSelection.ClosestPtCloud(target_model_forces, this.forceSetType, this.topologicalConfiguration, directional_domain);
            break;
          case ForceSelectionRule.FurthestToPtCloud:
            selection = RuleForceSelection.FurthestPtCloud(target_model_forces, this.forceSetType, this.topologicalConfiguration, directional_domain);
            break;
          // Covers Undefined and the two rules already handled above; it returns before the flip
          // step.
          default:
            return selection;
        }

        if (this.flipForces.Value)
        {
          List<ForceSet> flip_set = new List<ForceSet>();
          foreach (ForceSet candidateToFlip in selection)
          {
            flip_set.Add(_flipBinomial(candidateToFlip));
          }
          return flip_set;
        }
        else
          return selection;
      }
    }

    /// <summary>
    /// For a binomial set, builds a new set with Force2 first and Force1 second, keeping the domain
    /// and configuration. For any other type, it returns the same instance.
    /// </summary>
    private static ForceSet _flipBinomial(ForceSet forceset)
    {
      if (forceset.Type == ForceSetType.Binomial)
      {
        return new ForceSet(forceset.Force2, forceset.Force1, forceset.DesignDomain, forceset.Configuration);//flip forces
      }
      else return forceset;
    }

    /// <summary>
    /// Print the name of selections as a string.
    /// </summary>
    public override string ToString()
    {
      // Builds text such as "MinMagnitude forces [Binomial] topology: ..." for a binomial type, or
      // "MinMagnitude force [Monomial] ..." when the type is monomial. The plural "s" is added for
      // every type other than Monomial, Undefined included.
      string var = this.forceSelectionRule.ToString() + " force";
      if (forceSetType != ForceSetType.Monomial)
      {
        var += "s";
      }
      var += " [" + this.forceSetType.ToString() + "] topology: " + this.topologicalConfiguration.ToString();
      // Only the Random rule appends the seed and only the proximity rule appends the point, since
      // those are the rules that use them.
      if (forceSelectionRule == ForceSelectionRule.Random)
      {
        return var += " seed: " + this.seedNumber.ToString();
      }
      else if (forceSelectionRule == ForceSelectionRule.ProximityToUserSelectedPoint)
      {
        return var += " proximity to: " + this.referencedPoint.ToString();
      }
      else
        return var;
    }
  }
}
