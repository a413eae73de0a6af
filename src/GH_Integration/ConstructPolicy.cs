/*
 * Combines entropy rates, force set selections, node placements and force indeterminacies into a
 * list of Policy objects. SolveInstance reads each of the four list inputs into typed lists,
 * filling in defaults where force selections or node placements are missing or of an unknown type.
 * It then pairs the lists up by their counts. Equal counts are zipped index by index, and other
 * combinations go to GetPolicies, which repeats item 0 of the single-item lists. When the
 * component is dropped onto the canvas with its entropy input unwired, it adds and wires a value
 * list offering the three entropy rates.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Libra.Core;
using Rhino.Geometry;
using Libra.Properties;
using System.Drawing;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;

namespace Libra.GH_Integration
{
    /// <summary>
    /// Grasshopper component with four list inputs and one list output of policies.
    /// </summary>
    public class ConstructPolicy : BaseComponent
    {
        public ConstructPolicy()
          : base("Construct Transformation Policy", "Policy", "Construct a transformation policy", ComponentCategory.Transform, Resources.icon_transformation_policy) {


        }

        /// <summary>
        /// Auto-wiring only happens when nothing feeds the entropy input.
        /// </summary>
        public override void AddedToDocument(GH_Document document)
        {
            if (Params.Input[0].SourceCount == 0)
            {
                Attributes.ExpireLayout();
                Attributes.PerformLayout();
                GH_ValueList valueList = new GH_ValueList();
                valueList.ListItems.Clear();
                // Item values -1, 0 and 1 are read as integers by SolveInstance and mapped to
                // EntropyRate through RemapEntropyRate.
                valueList.ListItems.Add(new GH_ValueListItem("Convergence", "-1"));
                valueList.ListItems.Add(new GH_ValueListItem("Stagnation", "0"));
                valueList.ListItems.Add(new GH_ValueListItem("Divergence", "1"));

                valueList.CreateAttributes();
                valueList.NickName = "Entropy Rate";
                document.AddObject(valueList, false, Int32.MaxValue);
                Params.Input[0].AddSource(valueList);

                var loc = Params.Input[0].Attributes.Pivot;
                // Puts the list 160 units left of and 11 units above the entropy input grip.
                valueList.Attributes.Pivot = new PointF(loc.X - 160, loc.Y - 11);
            }

            base.AddedToDocument(document);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // All inputs use list access so that several policies can be built in one solve.
            pManager.AddIntegerParameter("Entropy Rate", "entR", "The intented entropy rate [-1: convergence, 0: stagnation, 1: divergence]", GH_ParamAccess.list);
            pManager.AddGenericParameter("Force selection Rule/Forces Set", "ForceS/F", "Implicit/Explicit force(s) selection and topological configuration. If no value is provided, a random selection of forces will be created", GH_ParamAccess.list);
            pManager.AddGenericParameter("Node placement Rule/Point", "NodeP/P", "Implicit/Explicit placement of new node. If no value is provided, a random point will be generated", GH_ParamAccess.list);
            pManager.AddGenericParameter("Force Indeterminacies Rule/Axial forces", "ForceI", "Implicit/Explicit set of force indeterminacies.", GH_ParamAccess.list);
            // Faint wires keep the four inputs visually quiet on the canvas.
            pManager[0].WireDisplay = Grasshopper.Kernel.GH_ParamWireDisplay.faint;
            pManager[1].WireDisplay = Grasshopper.Kernel.GH_ParamWireDisplay.faint;
            pManager[2].WireDisplay = Grasshopper.Kernel.GH_ParamWireDisplay.faint;
            pManager[3].WireDisplay = Grasshopper.Kernel.GH_ParamWireDisplay.faint;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // One Policy per pairing worked out in SolveInstance; the list may be empty after a
            // count error.
            pManager.AddGenericParameter("Policy", "P", "The transformation policy", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<EntropyRate> entropies = new List<EntropyRate>();
            List<ForceSetSelection> forceSelections = new List<ForceSetSelection>();
            List<NodePlacement> nodePlacements = new List<NodePlacement>();
            List<ForceIndeterminacies> forceIndeterminacies = new List<ForceIndeterminacies>();

            // Entropy is the only input without a fallback; without it, the solve stops.
            if (GH_Converter.TryGetList<int>(DA, 0, out List<int> _entR))
            {
                foreach (int _eR in _entR)
                {
                    entropies.Add(_eR.RemapEntropyRate());
                }
            }
            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The entropy rate has no input");
                return;
            }

            List<GH_ObjectWrapper> fS = new List<GH_ObjectWrapper>();
            // If nothing is supplied, a single default selection is added in the else branch
            // below.
            if (DA.GetDataList(1, fS))
            {
                foreach (GH_ObjectWrapper fSObj in fS)
                {
                    // ScriptVariable unwraps the Grasshopper goo so that the type tests below see
                    // the underlying objects.
                    object scrObj = fSObj.ScriptVariable();

                    if (scrObj is ForceSetSelection)
                    {
                        // Rebuilt as a new ForceSetSelection from the incoming one rather than
                        // reused directly.
                        forceSelections.Add(new ForceSetSelection((ForceSetSelection)scrObj));
                    }
                    else if (scrObj is ForceSet)
                    {
                        // An explicit force set becomes a selection built from that set.
                        forceSelections.Add(new ForceSetSelection((ForceSet)scrObj));
                    }
                    else
                    { //Default Implementation
                        // Any other item, such as a number, becomes the default random monomial
                        // in-between unflipped selection, so the solve continues.
                        forceSelections.Add(new ForceSetSelection(forceSrule: ForceSelectionRule.Random, setType: ForceSetType.Monomial,
                                                            topConf: TopologicalConfiguration.Inbetween, flip: false));
                    }
                }
            }
            else
            {
                //Default Implementation
                forceSelections.Add(new ForceSetSelection(forceSrule: ForceSelectionRule.Random, setType: ForceSetType.Monomial,
                                                    topConf: TopologicalConfiguration.Inbetween, flip: false));
            }

            List<GH_ObjectWrapper> nP = new List<GH_ObjectWrapper>();
            // Node placements accept NodePlacement objects, points, rule indices as numbers or
            // text, and anything else as the default Random placement.
            if (DA.GetDataList(2, nP))
            {
                foreach (GH_ObjectWrapper nPObj in nP)
                {
                    object scrObj = nPObj.ScriptVariable();

                    if (scrObj is NodePlacement)
                    {
                        nodePlacements.Add(new NodePlacement((NodePlacement)scrObj));
                    }
                    else if (scrObj is Point3d)
                    {
                        // An explicit point becomes a fixed placement.
                        Point3d _pt = (Point3d)scrObj;
                        nodePlacements.Add(new NodePlacement(_pt));
                    }
                    else if (scrObj is double) // NodePlacementRule could not be directly used as GH_Number
                    {
                        // The cast truncates toward zero, so 2.9 becomes index 2 before the range
                        // check against the number of rule names.
                        int _ruleIndex = (int)(double)scrObj;
                        if (_ruleIndex >= 0 && _ruleIndex <= Enum.GetNames(typeof(NodePlacementRule)).Length - 1)
                        {
                            nodePlacements.Add(new NodePlacement(_ruleIndex.RemapNodePlacementRule()));
                        }
                        else
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The node placement rule is not valid.");
                            return;
                        }
                    }
                    else if (scrObj is string)
                    {
                        // Text such as "2" gives 2 and is range-checked; text that is not a number
                        // lands in the error branch.
                        int _val = 0;
                        int? _result;
                        // Text that does not parse gives no value, which fails the range check.
                        _result = int.TryParse((string)scrObj, out _val) ? _val : null;
                        if (_result >= 0 && _result <= Enum.GetNames(typeof(NodePlacementRule)).Length - 1)
                        {
                            nodePlacements.Add(new NodePlacement(_result.RemapNodePlacementRule()));
                        }
                        else
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The node placement rule is not valid.");
                            return;
                        }
                    }

                    else
                    { //Default Implementation
                        // Unrecognised items default to the Random rule, one placement per item.
                        nodePlacements.Add(new NodePlacement(NodePlacementRule.Random));
                    }
                }
            }
            else
            {
                //Default Implementation
                nodePlacements.Add(new NodePlacement(NodePlacementRule.Random));
            }

            // Items that are not ForceIndeterminacies are not valid.
            List<GH_ObjectWrapper> fI = new List<GH_ObjectWrapper>();
            // When this input is empty, the indeterminacy list stays empty and its count is 0.
            if (DA.GetDataList(3, fI))
            {
                foreach (GH_ObjectWrapper fIObj in fI)
                {
                    object scrObj = fIObj.ScriptVariable();

                    if (scrObj is ForceIndeterminacies)
                    {
                        forceIndeterminacies.Add(new ForceIndeterminacies((ForceIndeterminacies)scrObj));
                    }
                    else
                    {
                        // The first item that is not a ForceIndeterminacies stops the whole solve.
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The force indeterminacies are not valid.");
                        return;
                    }
                }
            }

            // These four counts alone decide how the lists are paired.
            int entropiesCount = entropies.Count;
            int forceSelsCount = forceSelections.Count;
            int nodePlacementsCount = nodePlacements.Count;
            int forceIndsCount = forceIndeterminacies.Count;

            List<Policy> policies = new List<Policy>();


            // All four counts equal: items are zipped by index, so counts 3, 3, 3, 3 give three
            // policies.
            if (forceIndsCount == entropiesCount && forceSelsCount == entropiesCount && nodePlacementsCount == entropiesCount)
            {
                for (int i = 0; i < entropiesCount; i++)
                {
                    policies.Add(new Policy(forceSelections[i], nodePlacements[i], forceIndeterminacies[i], entropies[i]));
                }

            }
            else if (entropiesCount == 1 &&
                  forceIndsCount == nodePlacementsCount && forceSelsCount == nodePlacementsCount &&
                  forceSelsCount > 1 && nodePlacementsCount > 1 && forceIndsCount > 1)
            {
                // One shared entropy rate with three equal lists longer than 1; counts 1, 3, 3, 3
                // give three policies, all using entropies[0].
                for (int i = 0; i < forceSelsCount; i++)
                {
                    policies.Add(new Policy(forceSelections[i], nodePlacements[i], forceIndeterminacies[i], entropies[0]));
                }
            }


            else if (entropiesCount == 1 && forceIndsCount == 1)
            {
                // With one entropy rate and one indeterminacy, selections and placements of equal
                // length are zipped; counts 1, 2, 2, 1 give two policies. Otherwise GetPolicies
                // broadcasts, which succeeds only when at most one list is longer than 1.
                if (forceSelsCount == nodePlacementsCount)
                {
                    for (int i = 0; i < forceSelsCount; i++)
                    {
                        policies.Add(new Policy(forceSelections[i], nodePlacements[i], forceIndeterminacies[0], entropies[0]));
                    }
                }
                else
                {
                    policies = GetPolicies(entropiesCount, forceSelsCount, nodePlacementsCount, forceIndsCount, entropies, forceSelections, nodePlacements, forceIndeterminacies);
                }
            }
            else if (entropiesCount == 1 && nodePlacementsCount == 1)
            {
                // With one entropy rate and one placement, selections and indeterminacies of equal
                // length are zipped; otherwise GetPolicies decides.
                if (forceSelsCount == forceIndsCount)
                {
                    for (int i = 0; i < forceSelsCount; i++)
                    {
                        policies.Add(new Policy(forceSelections[i], nodePlacements[0], forceIndeterminacies[i], entropies[0]));
                    }
                }
                else
                {
                    policies = GetPolicies(entropiesCount, forceSelsCount, nodePlacementsCount, forceIndsCount, entropies, forceSelections, nodePlacements, forceIndeterminacies);
                }
            }
            else if (entropiesCount == 1 && forceSelsCount == 1)
            {
                // With one entropy rate and one selection, placements and indeterminacies of equal
                // length are zipped; otherwise GetPolicies decides.
                if (nodePlacementsCount == forceIndsCount)
                {
                    for (int i = 0; i < nodePlacementsCount; i++)
                    {
                        policies.Add(new Policy(forceSelections[0], nodePlacements[i], forceIndeterminacies[i], entropies[0]));
                    }
                }
                else
                {
                    policies = GetPolicies(entropiesCount, forceSelsCount, nodePlacementsCount, forceIndsCount, entropies, forceSelections, nodePlacements, forceIndeterminacies);
                }
            }



            else if (!(entropiesCount != 1 && forceSelsCount != 1 && nodePlacementsCount != 1) || forceIndsCount == 1)
            {
                // Reached when the entropy, selection or placement list has exactly one item, or
                // when there is exactly one indeterminacy; GetPolicies then accepts or rejects the
                // counts.
                policies = GetPolicies(entropiesCount, forceSelsCount, nodePlacementsCount, forceIndsCount, entropies, forceSelections, nodePlacements, forceIndeterminacies);
            }

            else
            {
                // None of the first three lists has exactly one item, there is not exactly one
                // indeterminacy, and the counts do not all match.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The number of entR, ForceS, NodeP and ForceI must be identical");
                return;
            }

            // Empty when GetPolicies rejected the counts, because that case returns without
            // building anything.
            DA.SetDataList(0, policies);
        }

        /// <summary>
        /// Builds one policy per item of the longest list, counted by `maximum`, and takes item 0
        /// from every other list. For example, counts 1, 4, 1, 1 give 4 policies that share the
        /// first entropy rate, placement and indeterminacy. Only the longest list advances. If
        /// another list is also longer than 1, no policy is built and an error is reported.
        /// </summary>
        private List<Policy> GetPolicies(int entropies, int forceSelections, int nodePlacements, int forceIndeterminacies, List<EntropyRate> eR, List<ForceSetSelection> forceSelectionObjs, List<NodePlacement> nodePlacementObjs, List<ForceIndeterminacies> forceIndeterminaciesObjs)
        {
            List<Policy> policies = new List<Policy>();
            // Only counts above 1 are counted here, so zeros and ones never trip the check; counts
            // 2, 3, 1, 1 have two lists above 1 and return an empty list.
            if (new[] { entropies, forceSelections, nodePlacements, forceIndeterminacies }.Count(count => count > 1) > 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The number of entR, ForceS, NodeP and ForceI must be identical");
                return policies;
            }

            // The comparisons below are strict, so on a tie the earlier list keeps its place.
            // Since at most one count exceeds 1, a tie only happens at 1; counts 1, 1, 1, 1 pick
            // entropies and build a single policy from the items at index 0.
            int maximum = 0;
            int bigger = 0;

            if (entropies > maximum)
            {
                maximum = entropies;
                bigger = 0;
            }
            if (forceSelections > maximum)
            {
                maximum = forceSelections;
                bigger = 1;
            }
            if (nodePlacements > maximum)
            {
                maximum = nodePlacements;
                bigger = 2;
            }
            if (forceIndeterminacies > maximum)
            {
                maximum = forceIndeterminacies;
                bigger = 3;
            }

            for (int i = 0; i < maximum; i++)
            {
                // Codes: 0 advances entropies, 1 force selections, 2 node placements and 3
                // indeterminacies; every other list contributes its item at index 0.
                if (bigger == 0)
                {
                    policies.Add(new Policy(forceSelectionObjs[0], nodePlacementObjs[0], forceIndeterminaciesObjs[0], eR[i]));
                }

                else if (bigger == 1)
                {
                    policies.Add(new Policy(forceSelectionObjs[i], nodePlacementObjs[0], forceIndeterminaciesObjs[0], eR[0]));
                }
                else if (bigger == 2)
                {
                    policies.Add(new Policy(forceSelectionObjs[0], nodePlacementObjs[i], forceIndeterminaciesObjs[0], eR[0]));

                }
                else if (bigger == 3)
                {
                    policies.Add(new Policy(forceSelectionObjs[0], nodePlacementObjs[0], forceIndeterminaciesObjs[i], eR[0]));
                }
            }

            return policies;
        }

        /// <summary>
        /// Shown in the second group of its toolbar category.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.secondary;
            }
        }

        /// <summary>
        /// Identifies this component type in saved definitions, so it must stay fixed.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("19e4d115-89e7-4d12-9e8e-932c735df602"); }
        }
    }
}
