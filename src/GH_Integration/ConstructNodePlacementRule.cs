/*
 * Builds node placement rules for a Grasshopper definition by reading an integer rule index and an
 * optional clearance, then emitting one or more NodePlacement objects on a single list output.
 * When the component is dropped onto the canvas with its first two inputs unwired, it adds and
 * wires a value list of rule names and a clearance slider. The third input changes with the chosen
 * rule: a point for UserSelectedPt, a t-parameter list for UserSelectedParam, or a seed for
 * Random. SolveInstance records the rule in a field, and AfterSolveInstance reads that field to
 * reshape the inputs, so the inputs only change after a solve has picked a rule.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Libra.Core;
using Libra.Properties;
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Grasshopper.Kernel.Parameters;
using System.Drawing;

namespace Libra.GH_Integration
{
    /// <summary>
    /// Grasshopper component whose input count varies with the selected rule; the
    /// variable-parameter interface lets it add and remove its third input at runtime.
    /// </summary>
    public class ConstructNodePlacementRule : BaseComponent, IGH_VariableParameterComponent
    {
        NodePlacement nodePlacementObj = new NodePlacement();
        /// <summary>
        /// Rule chosen by the most recent solve. It is reset to Undefined at the start of every
        /// solve, so it stays Undefined when the index is rejected, and then
        /// VariableParameterMaintenance leaves the inputs alone.
        /// </summary>
        NodePlacementRule nodePrule = NodePlacementRule.Undefined;
        /// <summary>
        /// When true, the Random branch reads its seed from input 3, and both the Random and
        /// UserSelectedParam branches read a minimum and maximum length from inputs 4 and 5 instead
        /// of relying on the third input alone.
        /// </summary>
        bool constrLengths = false;
        public ConstructNodePlacementRule()
            : base("Construct Node Placement Rule", "NodePRule", "Construct a node placement rule", ComponentCategory.Transform, Resources.icon_node_placement_rule) {

        }

        /// <summary>
        /// Auto-wiring runs only for inputs with no source, so a component that already has wires
        /// keeps them.
        /// </summary>
        public override void AddedToDocument(GH_Document document)
        {
            if (Params.Input[0].SourceCount == 0)
            {
                // The layout is refreshed first so that the input pivots read below hold current
                // positions.
                Attributes.ExpireLayout();
                Attributes.PerformLayout();
                GH_ValueList valueList = new GH_ValueList();
                valueList.ListItems.Clear();

                // List values are numbered by position among the names other than Undefined. For
                // example, if Undefined were the first enum name, the second name would get value
                // 0. SolveInstance turns that integer back into a rule through
                // RemapNodePlacementRule.
                int counter = 0;
                foreach (string name in Enum.GetNames(typeof(NodePlacementRule)))
                {
                    if (name.ToString() != "Undefined")
                    {
                        valueList.ListItems.Add(new GH_ValueListItem(name.ToString(), counter.ToString()));
                        counter++;
                    }
                }

                valueList.CreateAttributes();
                valueList.NickName = "Node Placement Rule";
                // Added without recording an undo step, then wired as the source of the rule index
                // input.
                document.AddObject(valueList, false, 1);
                Params.Input[0].AddSource(valueList);

                var loc = Params.Input[0].Attributes.Pivot;
                // Places the list 200 units left of and 11 units above the input grip, so that it
                // sits beside the component.
                valueList.Attributes.Pivot = new PointF(loc.X - 200, loc.Y - 11);
            }
            if (Params.Input[1].SourceCount == 0)
            {
                Attributes.ExpireLayout();
                Attributes.PerformLayout();
                GH_NumberSlider numberSlider = new GH_NumberSlider();
                numberSlider.CreateAttributes();
                // The slider is added to the document before being wired to the clearance input.
                document.AddObject(numberSlider, false, Int32.MaxValue);
                Params.Input[1].AddSource(numberSlider);
                // The range is 0 to 1 with three decimals, and the default clearance is 0.025.
                numberSlider.Slider.Minimum = 0;
                numberSlider.Slider.Maximum = 1;
                numberSlider.Slider.DecimalPlaces = 3;
                numberSlider.SetSliderValue(0.025m);
                var loc = Params.Input[1].Attributes.Pivot;
                numberSlider.Attributes.Pivot = new PointF(loc.X - 310, loc.Y - 10);
            }

            // The base class is called only after both helper objects are wired.
            base.AddedToDocument(document);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Integer index read by SolveInstance and checked against the number of rule names
            // before being remapped.
            pManager.AddIntegerParameter("Node placement rule ID", "index", "The node placement rule ID", GH_ParamAccess.item);
            pManager.AddNumberParameter("min distance to model", "clearance", "The minimum distance to the existing structure", GH_ParamAccess.item);
            // When the clearance is left empty, SolveInstance falls back to
            // CompGeometry.Tolerance.
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // List access, because UserSelectedParam produces one placement per t value.
            pManager.AddGenericParameter("Node placement rule", "NodeP", "The node placement rule as object", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Cleared up front so that an early return leaves no stale rule for AfterSolveInstance
            // to act on.
            nodePrule = NodePlacementRule.Undefined;

            // The upper bound counts every enum name, including Undefined; for example, four names
            // accept indices 0 to 3.
            if (GH_Converter.TryGetItem(DA, 0, out int _nodePrule) && _nodePrule >= 0 && _nodePrule <= Enum.GetNames(typeof(NodePlacementRule)).Length - 1)
            {
                nodePrule = _nodePrule.RemapNodePlacementRule();
            }
            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The node placement rule is not valid.");
                return;
            }

            // Clearance passed to each NodePlacement built below; the wired value wins over the
            // geometric tolerance.
            double? _tol = null;
            if (GH_Converter.TryGetItem<double>(DA, 1, out double clearance))
            {
                _tol = clearance;
            }
            else
            {
                _tol = CompGeometry.Tolerance;
            }

            List<NodePlacement> nPs = new List<NodePlacement>();
            if (nodePrule == NodePlacementRule.Random)
            {
                // Unconstrained Random reads the seed from the third input, which maintenance
                // turns into the seed parameter.
                if (!constrLengths)
                {
                    if (GH_Converter.TryGetItem<int>(DA, 2, out int randomSeedValue))
                    {
                        // A Random seeded with the given value makes placements repeatable for the
                        // same seed, and the seed itself is stored alongside it.
                        nPs.Add(new NodePlacement((double)_tol, new Random(randomSeedValue), randomSeedValue));
                    }
                    else
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The node palcement rule is not valid.");
                        return;
                    }
                }
                else
                {
                    // The constrained variant needs a seed, a minimum length and a maximum length;
                    // if any one is missing, the whole solve stops with an error.
                    if (GH_Converter.TryGetItem<int>(DA, 3, out int randomSeedValue) && GH_Converter.TryGetItem<double>(DA, 4, out double _minLength) && GH_Converter.TryGetItem<double>(DA, 5, out double _maxLength))
                    {
                        nPs.Add(new NodePlacement((double)_tol, randomSeedValue, _minLength, _maxLength));
                    }
                    else
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The node placement rule is not valid.");
                        return;
                    }
                }
            }
            else if (nodePrule == NodePlacementRule.UserSelectedParam)
            {

                // The t list comes from the third input; an empty or missing list ends the solve
                // with an error.
                if (GH_Converter.TryGetList(DA, 2, out List<double> tOut))
                {
                    if (!constrLengths)
                    {
                        // One placement per t value, all sharing the clearance; t values 0.2 and
                        // 0.5 give two placements.
                        foreach (double _t in tOut)
                        {
                            nPs.Add(new NodePlacement(nodePrule, (double)_tol, _t));
                        }
                    }
                    else
                    {
                        // Constrained placements attach the same minimum and maximum length to
                        // every t value.
                        if (GH_Converter.TryGetItem<double>(DA, 4, out double _minLength) && GH_Converter.TryGetItem<double>(DA, 5, out double _maxLength))
                        {
                            foreach (double _t in tOut)
                            {
                                nPs.Add(new NodePlacement((double)_tol, _t, _minLength, _maxLength));
                            }
                        }
                        else
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The node placement rule is not valid.");
                            return;
                        }
                    }
                }
                else
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The node placement rule is not valid.");
                    return;
                }
            }
            else if (nodePrule == NodePlacementRule.UserSelectedPt)
            {
                // The point is accepted only when exactly three inputs exist and the third is the
                // pt parameter. Otherwise, for example right after switching rules before
                // maintenance has reshaped the inputs, a mismatch error is reported.
                if (GH_Converter.TryGetItem(DA, 2, out Point3d pt))
                {
                    if (Params.Input.Count == 3 && Params.Input[2].NickName == "pt")
                        nPs.Add(new NodePlacement(pt));
                    else
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The node placement rule and the number of input values do not match.");
                        return;
                    }
                }
                else
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The node placement rule is not valid.");
                    return;
                }
            }

            // A valid rule not handled by the branches above reaches this line with an empty list.
            DA.SetDataList(0, nPs);
        }

        /// <summary>
        /// The inputs are reshaped for the rule found by the last solve, and then Grasshopper is
        /// told that the parameter layout changed.
        /// </summary>
        protected override void AfterSolveInstance()
        {
            VariableParameterMaintenance();
            Params.OnParametersChanged();
        }

        /// <summary>
        /// Users cannot add inputs through the zoomable interface; only
        /// VariableParameterMaintenance changes them.
        /// </summary>
        public bool CanInsertParameter(GH_ParameterSide side, int index)
        {
            return false;
        }

        /// <summary>
        /// Users cannot remove inputs through the zoomable interface either.
        /// </summary>
        public bool CanRemoveParameter(GH_ParameterSide side, int index)
        {
            return false;
        }

        /// <summary>
        /// Not used by maintenance, which calls the rule-specific factories below directly.
        /// </summary>
        public IGH_Param CreateParameter(GH_ParameterSide side, int index)
        {
            return null;
        }

        /// <summary>
        /// Single optional point input. Its nickname pt is what both SolveInstance and maintenance
        /// test to recognise it.
        /// </summary>
        public IGH_Param CreatePtParameter(GH_ParameterSide side, int index)
        {
            Param_Point param_solverPt = new Param_Point();

            param_solverPt.Name = "New Point";
            param_solverPt.NickName = "pt";
            param_solverPt.Description = "The user-selected location of the new introduced node as cartesian-coordinates";
            param_solverPt.Access = GH_ParamAccess.item;
            param_solverPt.Optional = true;

            return param_solverPt;
        }

        /// <summary>
        /// Optional list input with nickname t, so several parameter values can be given at once,
        /// each in the range 0 to 1 by its description.
        /// </summary>
        public IGH_Param CreateTParameter(GH_ParameterSide side, int index)
        {
            Param_Number param_solverPt = new Param_Number();

            param_solverPt.Name = "tParam";
            param_solverPt.NickName = "t";
            param_solverPt.Description = "The user-defined t-parameter in the specified (constrained) domain as heterogeneous-coordinates [0,1]";
            param_solverPt.Access = GH_ParamAccess.list;
            param_solverPt.Optional = true;

            return param_solverPt;
        }

        /// <summary>
        /// Optional integer input with nickname seed, recognised by maintenance for the Random
        /// rule.
        /// </summary>
        public IGH_Param CreateRandomSeed(GH_ParameterSide side, int index)
        {
            Param_Integer param_solverPt = new Param_Integer();

            param_solverPt.Name = "Seed Number";
            param_solverPt.NickName = "seed";
            param_solverPt.Description = "The random policy's seed number (as integer)";
            param_solverPt.Access = GH_ParamAccess.item;
            param_solverPt.Optional = true;

            return param_solverPt;
        }

        /// <summary>
        /// Removal is always allowed, so that UnregisterInputParameter can drop the third input.
        /// </summary>
        public bool DestroyParameter(GH_ParameterSide side, int index)
        {
            return true;
        }

        /// <summary>
        /// Keeps inputs 0 and 1 and replaces everything from index 2 onward with the single input
        /// that the current rule needs. The early returns leave a matching input and its wires
        /// untouched across repeated solves. Inputs are removed from the last one down so that the
        /// remaining indices stay valid, and their wires are cleared before unregistering.
        /// </summary>
        public void VariableParameterMaintenance()
        {
            if (nodePrule == NodePlacementRule.UserSelectedPt)
            {
                if (Params.Input.Count==3 && Params.Input[2].NickName == "pt")
                    return;

                for (int i = Params.Input.Count - 1; i > 1; i--)
                {
                    Params.Input[i].Sources.Clear();
                    Params.UnregisterInputParameter(Params.Input[i]);

                }
                Params.RegisterInputParam(CreatePtParameter(GH_ParameterSide.Input, 2));
            }
            else if (nodePrule == NodePlacementRule.UserSelectedParam)
            {
                // Same check and rebuild as above, but for the t list input.
                if (Params.Input.Count == 3 && Params.Input[2].NickName == "t")
                    return;

                for (int i = Params.Input.Count - 1; i > 1; i--)
                {
                    Params.Input[i].Sources.Clear();
                    Params.UnregisterInputParameter(Params.Input[i]);

                }
                Params.RegisterInputParam(CreateTParameter(GH_ParameterSide.Input, 2));
            }
            else if (nodePrule == NodePlacementRule.Random)
            {
                // Same check and rebuild as above, but for the seed input.
                if (Params.Input.Count == 3 && Params.Input[2].NickName == "seed")
                    return;

                for (int i = Params.Input.Count - 1; i > 1; i--)
                {
                    Params.Input[i].Sources.Clear();
                    Params.UnregisterInputParameter(Params.Input[i]);

                }
                Params.RegisterInputParam(CreateRandomSeed(GH_ParameterSide.Input, 2));
            }
        }

        /// <summary>
        /// Shown in the first group of its toolbar category.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary;
            }
        }

        /// <summary>
        /// Identifies this component type in saved definitions, so changing it breaks existing
        /// files.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("8d2e9ba4-fa99-4eeb-9b7b-64ed19ffc67c"); }
        }
    }
}
