/*
 * Builds a list of force set selection objects from a list of rule indices, a force set type, a
 * topological configuration and optional flip flags. When first placed, the component wires value
 * lists and a toggle to any of the first four inputs that has no source. Each solve checks and
 * remaps the inputs, matches the number of flips to the number of rules, and creates at most one
 * selection per rule. For two of the rules it also reads a point or a seed from a fifth input.
 * After the solve, the rule left in forceSrule decides whether that fifth input is added, swapped
 * or removed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;

using Libra.Core;

namespace Libra.GH_Integration
{
    /// <summary>
    /// Implementing IGH_VariableParameterComponent lets this class register and unregister inputs
    /// beyond the first four at runtime.
    /// </summary>
    public class ConstructRuleForceSelection : BaseComponent, IGH_VariableParameterComponent
    {
        /// <summary>
        /// Reset to Undefined at the start of every solve and read afterwards by
        /// VariableParameterMaintenance, so it carries state from SolveInstance into
        /// AfterSolveInstance.
        /// </summary>
        ForceSelectionRule forceSrule = ForceSelectionRule.Undefined;
        /// <summary>
        /// Holds the last configuration that passed validation and is not reset per solve; each
        /// solve either overwrites it or returns before using it.
        /// </summary>
        TopologicalConfiguration config = TopologicalConfiguration.Undefined;
        /// <summary>
        /// Like config, keeps the last valid force set type across solves.
        /// </summary>
        ForceSetType type = ForceSetType.Undefined;

        public ConstructRuleForceSelection() : base("Construct Force Selection Rule", "ForceSRule", "Construct a force selection rule", ComponentCategory.Transform, Libra.Properties.Resources.icon_force_selection_rule)
        {
        }

        /// <summary>
        /// For each of the first four inputs that has no source, creates a companion object, adds
        /// it to the document, wires it in and places it to the left of the input grip. Inputs that
        /// already have a source are left as they are.
        /// </summary>
        public override void AddedToDocument(GH_Document document)
        {
            if (base.Params.Input[0].SourceCount == 0)
            {
                // Layout is refreshed first so that the input pivots read below match the
                // component's current position.
                Attributes.ExpireLayout();
                Attributes.PerformLayout();

                GH_ValueList component = new GH_ValueList();
                component.ListItems.Clear();
                // i counts only the kept names, so list values stay consecutive from 0 even when
                // an excluded name lies between kept ones. SolveInstance passes these numbers to
                // RemapForceSelectionRule.
                int i = 0;
                foreach (string name in Enum.GetNames(typeof(ForceSelectionRule)))
                {
                    if (name != "Undefined" && name != "UserSelectedSet" && name != "ClosestToBoundary" && name != "FurthestToBoundary")
                    {
                        component.ListItems.Add(new GH_ValueListItem(name, i.ToString()));
                        i++;
                    }
                }
                component.CreateAttributes();
                component.NickName = "Force(s) Selection Rule";
                document.AddObject(component, false);
                base.Params.Input[0].AddSource(component);

                System.Drawing.PointF pivot = (base.Params.Input[0]).Attributes.Pivot;
                // Canvas Y grows downward, so subtracting 11 lifts the list slightly above the
                // grip pivot.
                component.Attributes.Pivot = new PointF(pivot.X - 230f, pivot.Y - 11f);
            }

            if (base.Params.Input[1].SourceCount == 0)
            {
                Attributes.ExpireLayout();
                Attributes.PerformLayout();

                GH_ValueList component = new GH_ValueList();
                component.ListItems.Clear();
                // Only 0 and 1 are offered here, although the range check in SolveInstance accepts
                // the index of every ForceSetType name.
                component.ListItems.Add(new GH_ValueListItem("Monomial", "0"));
                component.ListItems.Add(new GH_ValueListItem("Binomial", "1"));
                component.CreateAttributes();
                component.NickName = "Type of Force Set";
                document.AddObject(component, false, 1);
                base.Params.Input[1].AddSource(component);

                System.Drawing.PointF pivot = (base.Params.Input[1]).Attributes.Pivot;
                component.Attributes.Pivot = new PointF(pivot.X - 135f, pivot.Y - 11f);
            }

            if (base.Params.Input[2].SourceCount == 0)
            {
                Attributes.ExpireLayout();
                Attributes.PerformLayout();

                GH_ValueList component = new GH_ValueList();
                component.ListItems.Clear();
                component.ListItems.Add(new GH_ValueListItem("Inbetween", "0"));
                component.ListItems.Add(new GH_ValueListItem("Peripheral", "1"));
                component.CreateAttributes();
                component.NickName = "Topological Configuration";
                document.AddObject(component, false, 1);
                base.Params.Input[2].AddSource(component);

                System.Drawing.PointF pivot = (base.Params.Input[2]).Attributes.Pivot;
                component.Attributes.Pivot = new PointF(pivot.X - 135f, pivot.Y - 11f);
            }

            if (base.Params.Input[3].SourceCount == 0)
            {
                Attributes.ExpireLayout();
                Attributes.PerformLayout();

                // A single toggle supplies one flip value, which SolveInstance repeats for every
                // rule.
                GH_BooleanToggle component = new GH_BooleanToggle();
                document.AddObject(component, false);
                base.Params.Input[3].AddSource(component);

                System.Drawing.PointF pivot = (base.Params.Input[3]).Attributes.Pivot;
                component.Attributes.Pivot = new PointF(pivot.X - 150f, pivot.Y - 11f);
            }
            base.AddedToDocument(document);
        }

        /// <summary>
        /// Inputs 0 to 3 are fixed, while input 4 is added and removed by
        /// VariableParameterMaintenance. Type and configuration default to 0.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Force selection rule ID", "index", "The force selection rule ID", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Type of force set", "type", "The type force set [0: monomial, 1: binomial, 2: trinomial]", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Topological Configuration", "config", "The topological configuration [0: inbetween, 1: peripheral, 2: central]", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Flip forces order", "flip", "Swaps the involved forces of Binomials", GH_ParamAccess.list, false);
            // Optional, so an unconnected flip input does not stop the solve; every rule then gets
            // false.
            pManager[3].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Force selection rule", "ForceS", "The force selection rule as object", GH_ParamAccess.item);
        }
        /// <summary>
        /// Every error exits before the rule loop, which leaves forceSrule at Undefined, so
        /// VariableParameterMaintenance keeps the current inputs after a failed solve.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            forceSrule = ForceSelectionRule.Undefined;
            List<ForceSelectionRule> fRuleSets = new List<ForceSelectionRule>();
            // If no list can be read, fRuleSets stays empty and the solve goes on to the other
            // inputs, ending with an empty output.
            if (GH_Converter.TryGetList(DA, 0, out List<int> idxs))
            {
                foreach (int idx in idxs)
                {
                    // The upper bound is the count of all ForceSelectionRule names, including
                    // those hidden from the dropdown. A single out-of-range index rejects the
                    // whole list.
                    if (idx >= 0 && idx <= Enum.GetNames(typeof(ForceSelectionRule)).Length - 1)
                    {
                        fRuleSets.Add(Core.TransformationHelper.RemapForceSelectionRule(idx));
                    }
                    else
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The force selection rule is not valid.");
                        return;
                    }
                }
            }

            int gotType = 0;
            if (GH_Converter.TryGetItem(DA, 1, out int gottype))
            {
                if (gottype >= 0 && gottype <= Enum.GetNames(typeof(ForceSetType)).Length - 1)
                {
                    type = Core.TransformationHelper.RemapForceSetType(gottype);
                }
                else
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The type of force set input is not valid.");
                    return;
                }
            }
            else if (GH_Converter.TryGetItem(DA, 1, out string typeText))
            {
                int.TryParse(typeText, out gotType);
                if (gotType >= 0 && gotType <= Enum.GetNames(typeof(ForceSetType)).Length - 1)
                {
                    type = Core.TransformationHelper.RemapForceSetType(gotType);
                }
                else
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The type of force set input is not valid.");
                    return;
                }
            }
            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The type of force set input is not valid.");
                return;
            }

            int gotConfig = 0;
            // Same int-then-text handling as the type input, checked against the
            // TopologicalConfiguration name count.
            if (GH_Converter.TryGetItem(DA, 2, out int gotconf))
            {
                if (gotconf >= 0 && gotconf <= Enum.GetNames(typeof(TopologicalConfiguration)).Length - 1)
                {
                    config = Core.TransformationHelper.RemapTopologicalConfiguration(gotconf);
                }
                else
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The topological configuration input is not valid.");
                    return;
                }
            }
            else if (GH_Converter.TryGetItem(DA, 2, out string configText))
            {
                int.TryParse(configText, out gotConfig);
                if (gotConfig >= 0 && gotConfig <= Enum.GetNames(typeof(TopologicalConfiguration)).Length - 1)
                {
                    config = Core.TransformationHelper.RemapTopologicalConfiguration(gotConfig);
                }
                else
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The topological configuration input is not valid.");
                    return;
                }
            }
            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The configuration input is not valid.");
                return;
            }

            // Starts empty so that an unreadable flip input is treated as having no flip values.
            List<bool> flipOrder = new List<bool>();
            if (GH_Converter.TryGetList(DA, 3, out List<bool> inpOrder))
            {
                flipOrder = inpOrder;
            }

            // Counts are matched before pairing. A single flip is repeated for every rule, and a
            // single rule is repeated for every flip; no flip at all is the default, false. With
            // no rule indices the loop never runs and an empty list is output.
            if (flipOrder.Count == fRuleSets.Count)
            {
                // this is fine; skip
            }
            else if (flipOrder.Count == 0)
            {
                flipOrder = Enumerable.Repeat(false, fRuleSets.Count).ToList();
            }
            else if (flipOrder.Count == 1 && fRuleSets.Count > 1)
            {
                flipOrder = Enumerable.Repeat(flipOrder[0], fRuleSets.Count).ToList();
            }
            else if (flipOrder.Count > 1 && fRuleSets.Count == 1)
            {
                // Example: rules [Random] with flips [true, false] become [Random, Random], giving
                // two selections that differ only in their flip.
                fRuleSets = Enumerable.Repeat(fRuleSets[0], flipOrder.Count).ToList();
            }
            else if (flipOrder.Count > 1 && fRuleSets.Count > 1 && flipOrder.Count != fRuleSets.Count)
            {
                // Example: 2 flips against 3 rules end here.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The number of 'flip' and 'index' values must be identical.");
                return;
            }

            var listFsets = new List<ForceSetSelection>();
            for (int i = 0; i < fRuleSets.Count; i++)
            {
                // forceSrule keeps the last point or random rule of the list, else the last rule.
                // VariableParameterMaintenance reads it after the solve, so that rule decides
                // whether input 4 is a point, a seed or nothing.
                if (forceSrule != ForceSelectionRule.ProximityToUserSelectedPoint && forceSrule != ForceSelectionRule.Random
                    || fRuleSets[i] == ForceSelectionRule.ProximityToUserSelectedPoint || fRuleSets[i] == ForceSelectionRule.Random)
                    forceSrule = fRuleSets[i];

                // When the fifth input is not registered yet, this rule adds no selection on this
                // solve. A point that cannot be read stays at the origin.
                if (fRuleSets[i] == ForceSelectionRule.ProximityToUserSelectedPoint)
                {
                    if (base.Params.Input.Count == 5)
                    {
                        Rhino.Geometry.Point3d pt = new Rhino.Geometry.Point3d();
                        if (GH_Converter.TryGetItem(DA, 4, out Rhino.Geometry.Point3d gotPt))
                        {
                            pt = gotPt;
                        }
                        listFsets.Add(new ForceSetSelection(type, config, pt, flipOrder[i]));
                    }
                }
                else if (fRuleSets[i] == ForceSelectionRule.Random)
                {
                    // Seed 0 is used when input 4 gives no integer. The same seed builds the
                    // Random and is also stored, so a given seed repeats the same sequence on each
                    // solve.
                    var seed = 0;
                    if (GH_Converter.TryGetItem(DA, 4, out int gotseed))
                    {
                        seed = gotseed;
                    }
                    listFsets.Add(new ForceSetSelection(fRuleSets[i], type, config, new Random(seed), seed, flipOrder[i]));
                }
                else
                {
                    listFsets.Add(new ForceSetSelection(fRuleSets[i], type, config, flipOrder[i]));
                }
            }

            DA.SetDataList(0, listFsets);
        }

        /// <summary>
        /// Maintenance needs the forceSrule from the finished solve, so it can only run after
        /// SolveInstance. The parameter change is then announced so the component's layout follows
        /// the new inputs.
        /// </summary>
        protected override void AfterSolveInstance()
        {
            VariableParameterMaintenance();
            Params.OnParametersChanged();
        }

        // methods for variable parameters
        public bool CanInsertParameter(GH_ParameterSide side, int index)
        {
            // Returning false here and in CanRemoveParameter keeps users from adding or removing
            // inputs on the canvas, so only VariableParameterMaintenance changes them.
            return false;
        }

        public bool CanRemoveParameter(GH_ParameterSide side, int index)
        {
            return false;
        }

        public IGH_Param CreateParameter(GH_ParameterSide side, int index)
        {
            // Returns null; input 4 is built by CreatePtParameter or CreateRandomSeed instead.
            return null;
        }
        /// <summary>
        /// The NickName "pt" is what VariableParameterMaintenance checks to recognise an existing
        /// point input, so the two must stay in step. The input is optional so a solve can run
        /// without a point.
        /// </summary>
        public IGH_Param CreatePtParameter(GH_ParameterSide side, int index)
        {
            var new_param = new Param_Point();
            new_param.Name = "New Point";
            new_param.NickName = "pt";
            new_param.Description = "The user-selected location of the new introduced node as cartesian-coordinates";
            new_param.Access = GH_ParamAccess.item;
            new_param.Optional = true;
            return new_param;
        }

        /// <summary>
        /// The NickName "seed" is the marker that VariableParameterMaintenance checks for the seed
        /// input.
        /// </summary>
        public IGH_Param CreateRandomSeed(GH_ParameterSide side, int index)
        {
            var new_param = new Param_Integer();
            new_param.Name = "Seed Number";
            new_param.NickName = "seed";
            new_param.Description = "The random policy's seed number (as integer)";
            new_param.Access = GH_ParamAccess.item;
            new_param.Optional = true;
            return new_param;
        }

        public bool DestroyParameter(GH_ParameterSide side, int index)
        {
            return true;
        }

        /// <summary>
        /// Brings input 4 in line with forceSrule: a point input for the proximity rule, a seed
        /// input for Random, nothing for other rules, and no change for Undefined. Swapping unwires
        /// and unregisters every input past index 3, counting down from the last one so that
        /// removals do not shift indices still to visit, then registers the new input.
        /// </summary>
        public void VariableParameterMaintenance()
        {
            if (forceSrule == ForceSelectionRule.ProximityToUserSelectedPoint)
            {
                // Returning early when the right input is already there keeps its wires and values
                // across solves.
                if (base.Params.Input.Count == 5 && Params.Input[4].NickName == "pt") return;
                for (int i = base.Params.Input.Count - 1; i > 3; i--)
                {
                    base.Params.Input[i].Sources.Clear();
                    base.Params.UnregisterInputParameter(base.Params.Input[i]);
                }
                base.Params.RegisterInputParam(this.CreatePtParameter(GH_ParameterSide.Input, 4));
            }
            else if (forceSrule == ForceSelectionRule.Random)
            {
                if (base.Params.Input.Count == 5 && Params.Input[4].NickName == "seed") return;
                for (int i = base.Params.Input.Count - 1; i > 3; i--)
                {
                    base.Params.Input[i].Sources.Clear();
                    base.Params.UnregisterInputParameter(base.Params.Input[i]);
                }
                base.Params.RegisterInputParam(this.CreateRandomSeed(GH_ParameterSide.Input, 4));
            }
            else if (forceSrule == ForceSelectionRule.Undefined)
            {
                return;
            }
            else
            {
                // Exactly four inputs means there is nothing to remove.
                if (base.Params.Input.Count == 4) return;
                for (int i = base.Params.Input.Count - 1; i > 3; i--)
                {
                    base.Params.Input[i].Sources.Clear();
                    base.Params.UnregisterInputParameter(base.Params.Input[i]);
                }
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary;
            }
        }

        /// <summary>
        /// Grasshopper identifies the component in saved definitions by this fixed GUID, so
        /// changing it would break existing files.
        /// </summary>
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("11f0995d-56ab-4263-8e1d-c31a88386a95");
            }
        }
    }
}
