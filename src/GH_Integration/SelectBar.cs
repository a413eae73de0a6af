/*
 * Component that finds one bar in a model from an identifier and outputs the bar, its name, its
 * two end nodes, its length and a signed force, then draws it. The identifier is tried first as a
 * double, then as a string, then as a Bar, and the first form that can be read decides the path.
 * Every failure raises a warning and leaves all outputs unset.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Libra.Core;

namespace Libra.GH_Integration
{
    /// <summary>
    /// Class that describes the bar selection component
    /// </summary>
    public class SelectBar : BaseComponent
    {

        public SelectBar() : base("Select Bar", "SelectBar", "Select a bar", ComponentCategory.Model, GH_Exposure.secondary, Properties.Resources.icon_select_bar) { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Model", "Model", "The Model from which the bar must be retrieved", GH_ParamAccess.item);
            pManager.AddGenericParameter("Identifier", "i", "The identifier of the bar to be retrieved: " +
                "a string name (e.g. '1-3' or '3-1'), " +
                "a browsing double between 0 and 1, " +
                "or the object itself) ", GH_ParamAccess.item);

            pManager[0].WireDisplay = GH_ParamWireDisplay.hidden;
            pManager[1].WireDisplay = GH_ParamWireDisplay.hidden;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Bar object", "Bar", "The retrieved bar", GH_ParamAccess.item);
            pManager.AddTextParameter("Bar name", "Name", "The name of the bar", GH_ParamAccess.item);
            pManager.AddGenericParameter("Node objects", "Ends", "The two nodes connected by the bar", GH_ParamAccess.list);
            pManager.AddNumberParameter("Length", "Length", "The length of the bar", GH_ParamAccess.item);
            pManager.AddNumberParameter("Force magnitude", "Magnitude", "The force magnitude in the bar, positive if the bar is in compression, negative otherwise.", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Reset
            painter.Init();

            // Try to retrieve the truss
            Model Model_obj;
            if (!DA.TryGetItem<Model>(0, out Model_obj))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The model input is not valid.");
                return;
            }

            // Try to retrieve identifier
            Bar Bar_obj;
            double Id_double;
            // A readable double outside [0, 1] warns and stops here; it is not retried as a string
            // or a bar.
            if (DA.TryGetItem<double>(1, out Id_double))
            {
                // The value, together with the range 0 to 1, is passed to Bars.GetInRange, which
                // picks the bar.
                if (Id_double >= 0 && Id_double <= 1)
                    Bar_obj = Model_obj.Bars.GetInRange(Id_double, 0, 1);
                else
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The identifier input is a double that is not comprised between 0 and 1");
                    return;
                }
            }
            else
            {
                string Id_str;
                if (DA.TryGetItem<string>(1, out Id_str))
                {
                    // GetBars can return several bars for one string; only the first is used, and
                    // an empty result stops the solve with a warning.
                    var Bars_ListOfBar = Model_obj.GetBars(Id_str);

                    if (Bars_ListOfBar.Count == 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The string identifier input does not correspond to an existing bar in the model");
                        return;
                    }
                    Bar_obj = Bars_ListOfBar.ToArray()[0];
                }
                else
                {
                    Bar Id_bar;
                    // Last form tried: a Bar object passed in directly is used as is.
                    if (DA.TryGetItem<Bar>(1, out Id_bar))
                        Bar_obj = Id_bar;
                    else
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The identifier input is not valid.");
                        return;
                    }
                }
            }

            DA.SetData(0, Bar_obj);
            DA.SetData(1, Bar_obj.Name);
            // The end nodes are output in the order Form_a, Form_b.
            DA.SetDataList(2, new Node[2] { Bar_obj.Form_a, Bar_obj.Form_b });
            DA.SetData(3, Bar_obj.Length);
            // ForceMagnitude is output as is for a bar in compression and negated otherwise; a
            // magnitude of 12 in a bar not in compression gives −12.
            DA.SetData(4, Bar_obj.IsInCompression ? Bar_obj.ForceMagnitude : - Bar_obj.ForceMagnitude);

            // Display
            painter.BuildBar(Bar_obj, true);

        }

        public override Guid ComponentGuid { get { return new Guid("EDE8D082-0501-4C4F-985C-0B34C77D5C5E"); } }
    }
}
