/*
 * Builds a force indeterminacies rule object and reshapes the component's inputs to match the
 * chosen rule. When the component is placed with nothing wired to its first input, it creates a
 * value list of rule names and wires it in. SolveInstance reads the rule index and stores it in
 * forceIrule. It then emits either one seeded random object or a list built from triples of gene
 * values. After each solve, VariableParameterMaintenance reads the stored rule and swaps the extra
 * inputs (seed and absolute, or a gene pool), so the rule read in one solve decides which inputs
 * the next solve sees.
 */
using Grasshopper.Kernel;
using GalapagosComponents;
using Rhino.Geometry;
using Grasshopper.Kernel.Parameters;
using System;
using System.Collections.Generic;
using Grasshopper.Kernel.Special;
using System.Drawing;
using Libra.Core;

namespace Libra.GH_Integration
{
    /// <summary>
    /// Libra component. Constructs the rule for the definition of the force indeterminacies
    /// </summary>
    public class ConstructRuleForceIndeterminacies : BaseComponent, IGH_VariableParameterComponent
    {
        /// <summary>
        /// Holds the last rule read by SolveInstance and persists between solves, so
        /// VariableParameterMaintenance can build inputs for it; it stays Undefined until a valid
        /// index has been read.
        /// </summary>
        ForceIndeterminaciesRule forceIrule = ForceIndeterminaciesRule.Undefined;

        public ConstructRuleForceIndeterminacies()
          : base("Construct Force Indeterminacies Rule", "ForceIRule",
              "Construct a force indeterminacies rule", ComponentCategory.Transform, Properties.Resources.icon_indeterminacies_rule)
        {}

        public override void AddedToDocument(GH_Document document)
        {
            // The value list is created only when the rule input has no wire, so an existing
            // connection is kept and no second list is added.
            if (Params.Input[0].SourceCount == 0)
            {
                // The layout is refreshed first so that the input pivot read below, which
                // positions the new list, is current.
                Attributes.ExpireLayout();
                Attributes.PerformLayout();

                GH_ValueList forceIndeterminaciesRule = new GH_ValueList();
                forceIndeterminaciesRule.ListItems.Clear();
                int objCounter = 0;
                // Every enum name except Undefined becomes an item whose value is a running
                // counter, so item values run 0, 1, 2 and so on with no gap where Undefined is
                // skipped; SolveInstance turns that counter into a rule through
                // RemapForceIndeterminaciesRule rather than casting it.
                foreach (var item in Enum.GetNames(typeof(ForceIndeterminaciesRule)))
                {
                    if (item.ToString() != "Undefined")
                    {
                        forceIndeterminaciesRule.ListItems.Add(new GH_ValueListItem(item.ToString(), objCounter.ToString()));
                        objCounter++;
                    }
                }
                forceIndeterminaciesRule.CreateAttributes();
                forceIndeterminaciesRule.NickName = "Force Indeterminacies Rule";
                document.AddObject(forceIndeterminaciesRule, false, 1);


                Params.Input[0].AddSource(forceIndeterminaciesRule);
                var b = Params.Input[0].Attributes.Pivot;
                // Places the list 210 units left of and 11 units above the input's pivot so it
                // sits beside its wire.
                forceIndeterminaciesRule.Attributes.Pivot = new PointF(b.X - 210, b.Y - 11);
            }
            base.AddedToDocument(document);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Force indeterminacies rule ID", "index", "The force indeterminacies rule ID", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // List access is used because the user-defined rule can yield several objects, while
            // the random rule yields one.
            pManager.AddGenericParameter("Force indeterminacies rule", "ForceI", "The force indeterminacies rule as object", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            #region Input
            // The rule is read as an integer first; if that read fails, the same input is tried
            // again as text.
            if (DA.TryGetItem(0, out int id))
            {
                // The upper bound is the count of all enum names minus one, with Undefined
                // included in that count.
                if(id < 0 || id > Enum.GetNames(typeof(ForceIndeterminaciesRule)).Length-1)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The force indeterminacies rule is not valid.");
                    return;
                }
                else
                {
                    forceIrule = TransformationHelper.RemapForceIndeterminaciesRule(id);
                }
            }
            else if (DA.TryGetItem(0, out string name))
            {
                int id2;
                // If the text is not a number, TryParse leaves id2 at 0, so the value passes the
                // range check and maps as index 0.
                int.TryParse(name, out id2);
                    if(id2 >=0 && id2 <= Enum.GetNames(typeof(ForceIndeterminaciesRule)).Length - 1)
                {
                    forceIrule = TransformationHelper.RemapForceIndeterminaciesRule(id2);
                }
                else
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The force indeterminacies rule is not valid.");
                    return;
                }
            }
            #endregion

            #region Construct rule
            if (forceIrule == ForceIndeterminaciesRule.Random)
            {
                // The seed and absolute inputs exist only after VariableParameterMaintenance has
                // run for the Random rule, so the first solve after switching to Random outputs
                // nothing, and the inputs appear afterwards.
                if(Params.Input.Count == 3)
                {
                    if (DA.TryGetItem(1, out int seed) && DA.TryGetItem(2, out double absolute))
                    {
                        // A generator built from the seed input gives the same sequence for the
                        // same seed; the magnitude is made non-negative, so -5 becomes 5.
                        DA.SetData(0, new ForceIndeterminacies(new System.Random(seed), seed, Math.Abs(absolute)));
                    }
                    else
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The seed or the absolute value is not valid.");
                    }
                }
            }
            else if(forceIrule == ForceIndeterminaciesRule.UserDefinedMagnitude)
            {
                List<ForceIndeterminacies> customI = new List<ForceIndeterminacies>();
                if (DA.TryGetList(1, out List<double> customForceI))
                {
                    // Fewer than three genes cannot form a single triple, so an error is reported
                    // and no output is set.
                    if (customForceI.Count >= 3)
                    {
                        // Integer division groups the genes into triples and drops any remainder:
                        // 7 genes give 2 objects, built from indices 0–2 and 3–5, and the seventh
                        // gene is ignored.
                        for (int i = 0; i < customForceI.Count / 3; i++)
                        {
                            customI.Add(new ForceIndeterminacies(
                                customForceI[(3 * i)],
                                customForceI[(3 * i) + 1],
                                customForceI[(3 * i) + 2]));
                        }

                        DA.SetDataList(0, customI);
                    }
                    else
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The minimum number of force indeterminacies is 3. \nWARNING #1: At least three values (genes) are required.\nWARNING #2: The minimum and maximum values (bounds) are highly recommended to be equal in absolute value (e.g. [-a,a]");
                    }
                }
                else
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The force indeterminacies input is not valid\nThe force indeterminacies are defined via a GenePool component.\nWARNING #1: At least three values (genes) are required.\nWARNING #2: The minimum and maximum values (bounds) are highly recommended to be equal in absolute value (e.g. [-a,a])");
                }
            }
            #endregion
        }

        #region Create variable input parameters
        protected override void AfterSolveInstance()
        {
            // The inputs are adjusted only after the solve, because they depend on the rule just
            // read; OnParametersChanged then notifies Grasshopper that the inputs changed.
            VariableParameterMaintenance();
            Params.OnParametersChanged();
        }
        /// <summary>
        /// Both CanInsertParameter and CanRemoveParameter return false, so users cannot add or
        /// remove inputs by hand; only VariableParameterMaintenance changes them.
        /// </summary>
        public bool CanInsertParameter(GH_ParameterSide side, int index)
        {
            return false;
        }
        public bool CanRemoveParameter(GH_ParameterSide side, int index)
        {
            return false;
        }
        /// <summary>
        /// This interface method supplies the optional integer seed input that the Random rule
        /// reads at index 1.
        /// </summary>
        public IGH_Param CreateParameter(GH_ParameterSide side, int index)
        {
            var param = new Param_Integer();
            param.Name = "Seed";
            param.NickName = "seed";
            param.Description = "The seed number for randomness";
            param.Access = GH_ParamAccess.item;
            param.Optional = true;
            return param;
        }
        public IGH_Param CreateAbsoluteParameter(GH_ParameterSide side, int index)
        {
            var param = new Param_Number();
            param.Name = "Absolute";
            param.NickName = "absolute";
            param.Description = "The absolute value of the force magnitude";
            param.Access = GH_ParamAccess.item;
            param.Optional = true;
            return param;
        }
        public IGH_Param CreateMagnitude1Parameter(GH_ParameterSide side, int index)
        {
            var param = new Param_Number();
            param.Name = "N1";
            param.NickName = "N1";
            param.Description = "The N1 force magnitude";
            param.Access = GH_ParamAccess.item;
            param.Optional = true;
            return param;
        }
        public IGH_Param CreateMagnitude2Parameter(GH_ParameterSide side, int index)
        {
            var param = new Param_Number();
            param.Name = "N2";
            param.NickName = "N2";
            param.Description = "The N2 force magnitude";
            param.Access = GH_ParamAccess.item;
            param.Optional = true;
            return param;
        }
        public IGH_Param CreateMagnitude3Parameter(GH_ParameterSide side, int index)
        {
            var param = new Param_Number();
            param.Name = "N3";
            param.NickName = "N3";
            param.Description = "The N3 force magnitude";
            param.Access = GH_ParamAccess.item;
            param.Optional = true;
            return param;
        }
        /// <summary>
        /// The gene pool is the only extra input that is required; list access delivers all genes
        /// in one read, and SolveInstance groups them in threes.
        /// </summary>
        public IGH_Param CreateGenesPoolParameter(GH_ParameterSide side, int index)
        {
            var param = new GalapagosGeneListObject();
            param.Name = "Genes";
            param.NickName = "forces";
            param.Description = "The genes pool for force indeterminacies. The minimum number of force indeterminacies is 3. \nWARNING #1: At least three values (genes) are required.\nWARNING #2: The minimum and maximum values (bounds) are highly recommended to be equal in absolute value (e.g. [-a,a]";
            param.Access = GH_ParamAccess.list;
            param.Optional = false;
            return param;
        }
        public bool DestroyParameter(GH_ParameterSide side, int index)
        {
            return true;
        }
        /// <summary>
        /// Rules other than Random and UserDefinedMagnitude leave the inputs unchanged.
        /// </summary>
        public void VariableParameterMaintenance()
        {
            if (forceIrule == ForceIndeterminaciesRule.Random)
            {
                // Returns early when the inputs already match the rule, so wires into seed and
                // absolute are not cut on every solve.
                if (Params.Input.Count == 3 && Params.Input[1].NickName == "seed" && Params.Input[2].NickName == "absolute")
                {
                    return;
                }
                // Walks from the last input down to index 1 so removals do not shift inputs not
                // yet visited, and input 0, the rule, is kept; sources are cleared before each
                // input is unregistered.
                for (int i = Params.Input.Count - 1; i > 0; i--)
                {
                    Params.Input[i].Sources.Clear();
                    Params.UnregisterInputParameter(Params.Input[i]);
                }

                Params.RegisterInputParam(CreateParameter(GH_ParameterSide.Input, 1));
                Params.RegisterInputParam(CreateAbsoluteParameter(GH_ParameterSide.Input, 2));

            }
            else if (forceIrule == ForceIndeterminaciesRule.UserDefinedMagnitude)
            {
                // Inputs are identified by nickname, so the gene pool input is recognised by
                // "forces".
                if (Params.Input.Count == 2 && Params.Input[1].NickName == "forces")
                {
                    return;
                }
                for (int i = Params.Input.Count - 1; i > 0; i--)
                {
                    Params.Input[i].Sources.Clear();
                    Params.UnregisterInputParameter(Params.Input[i]);
                }

                Params.RegisterInputParam(CreateGenesPoolParameter(GH_ParameterSide.Input, 1));
            }

        }
        #endregion
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary;
            }
        }
        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("1d0a5378-1003-4a33-987c-1cd3b2033387");
            }
        }
    }
}
