/*
 * Computes summary metrics for a model and exposes them both as a readable text block and as
 * separate outputs. The outputs are the static action, counts of bars, nodes, intersections and
 * interim forces, the bar length and force magnitude ranges, and the area or volume. All values
 * come from one ComputeMetrics call except the interim force count, which is read from model.Temp.
 */
using System;
using Grasshopper.Kernel;
using Libra.Core;
using Libra.Properties;

namespace Libra.GH_Integration
{
    public class ModelMetrics : BaseComponent
    {
        public ModelMetrics() : base("Model Metrics (text)", "ModelMetrics", "The model metrics as text", ComponentCategory.Model,
            Resources.icon_model_metrics)
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Model", "M", "A model object", GH_ParamAccess.item);
            pManager[0].WireDisplay = GH_ParamWireDisplay.faint;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Metrics", "all metrics", "Model metrics", GH_ParamAccess.item);
            pManager.AddNumberParameter("Static action", "static action", "The model's static action", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Number of bars", "# bars", "The number of bars", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Number of nodes", "# nodes", "The number of nodes", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Number of intersecting bars", "# inter", "The number of intersecting bars", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Number of interim forces", "# interim forces", "The number of interim forces", GH_ParamAccess.item);
            pManager.AddNumberParameter("Min bar length", "min length", "The minimum bar length", GH_ParamAccess.item);
            pManager.AddNumberParameter("Max bar length", "max length", "The maximum bar length", GH_ParamAccess.item);
            pManager.AddNumberParameter("Min force magnitude", "min force", "The minimum force magnitude", GH_ParamAccess.item);
            pManager.AddNumberParameter("Max force magnitude", "max force", "The maximum force magnitude", GH_ParamAccess.item);
            pManager.AddNumberParameter("Area/Volume", "area/volume", "The form diagram's area/volume", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            if (!GH_Converter.TryGetItem(DA, 0, out ModelWithDomain model))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The model input is not valid.");
                return;
            }

            var tup = model.ComputeMetrics();
            // The tuple is flattened into one array so outputs can be addressed by index: 0 bars,
            // 1 nodes, 2 intersections, 3 static action, 4 and 5 the minimum and maximum bar
            // length from Item5, 6 and 7 the minimum and maximum force magnitude from Item6, and 8
            // the area or volume.
            var values = new[] { tup.Item1, tup.Item2, tup.Item3,
                tup.Item4, tup.Item5[0], tup.Item5[1], tup.Item6[0], tup.Item6[1], tup.Item7};

            // The static action and area/volume are left out of the text, and ranges print in
            // brackets; for example, lengths 0.5 and 2 appear as "bar lengths: [0.5, 2]".
            var fin = "Model summary: \n# of bars: " + values[0] +
                      "\n# of nodes: " + values[1] + "\n# of bar intersections: " + values[2] +
                      "\n# of interim forces: " + model.Temp.Count +
                      "\nbar lengths: [" + values[4] + ", " + values[5] + "]" +
                      "\nforce magnitude: [" + values[6] + ", " + values[7] + "]";

            DA.SetData(0, fin);
            DA.SetData(1, values[3]);
            DA.SetData(2, values[0]);
            DA.SetData(3, values[1]);
            DA.SetData(4, values[2]);
            // The interim force count comes from model.Temp, the same count shown in the text, not
            // from the metrics tuple.
            DA.SetData(5, model.Temp.Count);
            DA.SetData(6, values[4]);
            DA.SetData(7, values[5]);
            DA.SetData(8, values[6]);
            DA.SetData(9, values[7]);
            DA.SetData(10, values[8]);
        }

        public override GH_Exposure Exposure => GH_Exposure.quarternary;
        public override Guid ComponentGuid => new("87f25ef8-7950-4de7-8203-8b9b59506a38");
    }
}
