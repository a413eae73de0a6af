using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Libra.Core;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Libra.GH_Integration
{
    /// <summary>
    /// A Grasshopper component to create the spider graph of the metrics representing a model
    /// </summary>
    public class ModelSpiderGraph : BaseComponent
    {

        /// <summary>
        /// Constructs a new instance of the ModelSpiderGraph class.
        /// </summary>
        public ModelSpiderGraph() : base("Model Metrics (spider graph)", "ModelSpiderGraph", "The model metrics represented as spider graph", ComponentCategory.Model, Properties.Resources.icon_spider_graph)
        {
        }

        /// <summary>
        /// Registers the input parameters for this component.
        /// </summary>
        /// <param name="pManager">The input parameter manager.</param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Add input options to the component with its description: Data Type, Access Type, Name, Nickname, Description; except for necessary items.
            pManager.AddGenericParameter("Model", "M", "A model object", GH_ParamAccess.item);

            // The plane has a default of world XY, so the input works unwired even though it is
            // not marked optional.
            pManager.AddPlaneParameter("Plane", "graph plane", "The spider graph plane", GH_ParamAccess.item, Plane.WorldXY);

            // Weights are read as a list with one entry per metric; an empty or missing list falls
            // back to eight ones in SolveInstance.
            pManager.AddNumberParameter("Weights", "graph weight", "The weight values for the spider graph", GH_ParamAccess.list);
            pManager.AddNumberParameter("Scale", "graph scale", "Scale the spider graph", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("Height", "text height", "Height; spider graph legend", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("VerticalDistance", "vertical distance", "The vertical distance between the graph and the titles", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("RadialDistance", "radial distance", "The radial distance between the graph and the titles", GH_ParamAccess.item, 1);


            // Inputs 2 to 6 are optional; inputs 3 to 6 carry defaults of 1, so the value checks
            // in SolveInstance only fail on unconvertible data.
            pManager[2].Optional = true;
            pManager[3].Optional = true;
            pManager[4].Optional = true;
            pManager[5].Optional = true;
            pManager[6].Optional = true;


            // The faint wire display is applied index by index, so every input added above needs
            // its own entry here.
            pManager[0].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[1].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[2].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[3].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[4].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[5].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[6].WireDisplay = GH_ParamWireDisplay.faint;

        }


        /// <summary>
        /// Registers the output parameters for this component.
        /// </summary>
        /// <param name="pManager">The output parameter manager.</param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Add output options for the component: Data Type, Access Type, Name, Nickname, Description.
            pManager.AddCurveParameter("GraphLines", "G", "The metrics graph", GH_ParamAccess.list);
            // This is a single closed-or-open polyline through the weighted metric points, kept
            // apart from the fixed graph lines in output 0.
            pManager.AddCurveParameter("MetricsLine", "S", "The metrics line", GH_ParamAccess.item);
            pManager.AddGenericParameter("Text", "T", "The legend text", GH_ParamAccess.list);



        }

        /// <summary>
        /// Contains the actual algorithm which will be applied to the input values
        /// </summary>
        /// <param name="DA">The data access object.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Collect data and check for possible errors -------------------------------------------------------------

            if (!GH_Converter.TryGetItem(DA, 0, out ModelWithDomain model))
            {
                // Without a model there are no metrics to plot, so nothing is output.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The model input is not valid.");
                return;
            }

            if (!GH_Converter.TryGetItem(DA, 1, out Plane plane))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The plane input is not valid.");
                return;
            }

            // The fallback has eight entries, one per value in the metrics array built below; a
            // wired list of a different length is passed through unchanged.
            if (!GH_Converter.TryGetList(DA, 2, out List<double> weights))
            {
                weights = new List<double> { 1, 1, 1, 1, 1, 1, 1, 1 };
            }

            if (!GH_Converter.TryGetItem(DA, 3, out double scale))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The scale factor is not valid.");
                return;
            }
            if (!GH_Converter.TryGetItem(DA, 4, out double height))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The height is not valid.");
                return;
            }
            if (!GH_Converter.TryGetItem(DA, 5, out double verticalDistance))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The vertical distance is not valid.");
                return;
            }
            if (!GH_Converter.TryGetItem(DA, 6, out double radialDistance))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The radial distance is not valid.");
                return;
            }

            // Do the complex calculations here -----------------------------------------------------------------------

            Tuple<int, int, int, double, double[], double[], double> metrics = model.ComputeMetrics();

            // The eight values come in a fixed order: the first four tuple items, then two entries
            // each from Item5 and Item6. The weights and the legend follow this same order, and
            // Item7 is not plotted.
            double[] values = [
                    metrics.Item1,
                    metrics.Item2,
                    metrics.Item3,
                    metrics.Item4,
                    metrics.Item5[0],
                    metrics.Item5[1],
                    metrics.Item6[0],
                    metrics.Item6[1]
                ];

            // The bounding box property passed here sizes the graph relative to the model. The
            // fifth returned item is discarded.
            var (fullGraphLines, lines, points, texts, _) = HelpFunctions.BuildSpiderGraph(values, weights.ToArray(), plane, model.GetBoundingBoxProperties().Item2, scale, height, verticalDistance, radialDistance);


            // Prepare output -----------------------------------------------------------------------------------------

            List<Curve> lineCurvesList = new List<Curve>();

            // Each full graph line is a point sequence turned into one NURBS polyline curve.
            foreach (var item in fullGraphLines)
            {
                var fullGraphLinePolyline = new Polyline(item);
                lineCurvesList.Add(fullGraphLinePolyline.ToNurbsCurve());
            }

            // Each entry of lines is a two-point segment, presumably spokes or axes, so only items
            // 0 and 1 are used.
            foreach (var item in lines)
            {
                var line = new LineCurve(item[0], item[1]);
                lineCurvesList.Add(line);
            }

            // The surrounding points define the metrics shape itself and are output separately
            // from the graph lines.
            Polyline surroundingPointsPolyline = new Polyline(points);
            Curve metricsLine = surroundingPointsPolyline.ToNurbsCurve();

            DA.SetDataList(0, lineCurvesList);
            DA.SetData(1, metricsLine);
            DA.SetDataList(2, texts);

        }
        /// <summary>
        /// Gets the exposure level of the component.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quarternary;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("65d652d4-c619-4397-aecb-ba159deafa0b");



    }
}
