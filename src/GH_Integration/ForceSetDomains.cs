/*
 * Grasshopper component that checks a force set against an intended entropy rate and outputs its
 * entropy rate domain and its constructability domain. SolveInstance maps the integer input -1, 0
 * or 1 to an EntropyRate and has DomainBuild.EntropyDomain fill the force set's EntropyRateDomain.
 * Only when that domain is non-empty does it build the constructability domain and report the set
 * as valid. AddedToDocument supplies a value list for the entropy rate input when that input is
 * unwired.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Libra.Core;
using Libra.Properties;
using MathNet.Numerics;
using System;
using System.Drawing;

namespace Libra.GH_Integration
{
    public class ForceSetDomains : BaseComponent
    {
        /// <summary>
        /// forceSet and eR are fields, but each solve that reaches them overwrites them before they
        /// are used.
        /// </summary>
        ForceSet forceSet;
        EntropyRate eR = EntropyRate.Undefined;
        public ForceSetDomains()
          : base("Force Set Domains", "ForceSetDomains", "Get the domains of a force set",
            ComponentCategory.Forces, Resources.icon_forceset_domain)
        {

        }
        public override void AddedToDocument(GH_Document document)
        {
            if (Params.Input[0].SourceCount == 0)
            {
                Attributes.ExpireLayout();
                Attributes.PerformLayout();
                var valuesComp = new GH_ValueList();
                valuesComp.ListItems.Clear();
                // Values are numbered from -1 over the names left after the four skipped ones, in
                // the order Enum.GetNames returns them. The first kept name gets -1, the second 0
                // and the third 1, matching the -1 to 1 range SolveInstance accepts. Any further
                // kept name would get 2 or more and be rejected there.
                int i = -1;
                foreach (var element in Enum.GetNames(typeof(EntropyRate)))
                {
                    if (element.ToString() == "Undefined" || element.ToString() == "ForcesToCable" || element.ToString() == "ForcesToBar" || element.ToString() == "ConvergeTriangulate")
                        continue;
                    valuesComp.ListItems.Add(new GH_ValueListItem(element.ToString(), i.ToString()));
                    i++;
                }
                valuesComp.CreateAttributes();
                // The value list is labelled and added to the document before being wired, then
                // placed 140 units left of and 11 units above the input grip.
                valuesComp.NickName = "Entropy Rate";
                document.AddObject(valuesComp, false, 1);
                Params.Input[0].AddSource(valuesComp);
                var sourcePivot = Params.Input[0].Attributes.Pivot;
                valuesComp.Attributes.Pivot = new PointF(sourcePivot.X - 140, sourcePivot.Y - 11);
            }
            base.AddedToDocument(document);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Entropy Rate", "entR", "The intented entropy rate [-1: convergence, 0: stagnation, 1: divergence]", GH_ParamAccess.item, -1);
            pManager.AddGenericParameter("Model with domain", "M", "The model with domain that includes the forces", GH_ParamAccess.item);
            pManager.AddGenericParameter("Force Set", "F", "The selected force set", GH_ParamAccess.item);
            pManager[1].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[2].WireDisplay = GH_ParamWireDisplay.faint;

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBooleanParameter("Is Valid", "bool", "True if the force set is valid", GH_ParamAccess.item);
            pManager.AddGenericParameter("Entropy rate Domain", "De", "The force set entropy rate domain", GH_ParamAccess.item);
            pManager.AddGenericParameter("Constructability Domain", "Dc", "The force set constructability domain", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // READ INPUTS
            int entRValue;
            if (GH_Converter.TryGetItem(DA, 0, out entRValue))
            {
                // Only -1, 0 and 1 pass; anything else, or a value that does not convert to an
                // integer, stops the solve with an error.
                if (entRValue >= -1 && entRValue <= 1)
                    eR = TransformationHelper.RemapEntropyRate(entRValue);
                else
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The entropy rate input is not valid.");
                    return;
                }
            }
            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The entropy rate input is not valid.");
                return;
            }
            ModelWithDomain model;
            // The model must be present for the solve to continue, though only the force set feeds
            // the domain calculations below.
            if (!GH_Converter.TryGetItem(DA, 1, out model))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The model input is not valid.");
                return;
            }
            if (!GH_Converter.TryGetItem(DA, 2, out forceSet))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The given forceset is not valid");
                return;
            }
            // A null force set leaves every output unset and adds no message.
            if (!forceSet.IsNull())
            {
                // EntropyDomain stores its result on the force set, so EntropyRateDomain has to be
                // read after this call.
                DomainBuild.EntropyDomain(forceSet, eR);
                Domain DE = forceSet.EntropyRateDomain;

                if (!DE.isEmpty)
                {
                    // The constructability domain is computed only when the entropy domain is
                    // non-empty.
                    Domain DC = DomainBuild.ConstructDomain(forceSet, eR);
                    DA.SetData(0, true);
                    DA.SetData(1, DE);
                    DA.SetData(2, DC);
                }
                else
                {
                    // An empty entropy domain gives a false validity flag, null for both domain
                    // outputs, and a warning.
                    DA.SetData(0, false);
                    DA.SetData(1, null);
                    DA.SetData(2, null);
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The entropy rate domain for the created force set is empty");
                }
            }

        }

        public override GH_Exposure Exposure => GH_Exposure.primary;

        public override Guid ComponentGuid => new Guid("7b3ab840-9a96-4b1f-b5f1-0b55ccde27bf");

    }
}
