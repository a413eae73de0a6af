using Grasshopper.Kernel;
using Libra.Core;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using System;
using System.Collections.Generic;
using Rhino.Geometry.Intersect;
using Rhino;
using Rhino.DocObjects;
using Rhino.FileIO;

namespace Libra.GH_Integration
{
    /// <summary>
    /// A Grasshopper component to output the topological values of a network
    /// </summary>
    public class ModelTopology : BaseComponent
    {
        /// <summary>
        /// Constructs a new instance of the ModelTopology class.
        /// </summary>
        public ModelTopology() : base("Model Topology", "ModelTopology", "The topology information of a model", ComponentCategory.Model, Properties.Resources.icon_question)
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

            // The model is the only input, so index 0 is the one wire to style.
            pManager[0].WireDisplay = GH_ParamWireDisplay.faint;

        }

        /// <summary>
        /// Registers the output parameters for this component.
        /// </summary>
        /// <param name="pManager">The output parameter manager.</param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Add output options for the component: Data Type, Access Type, Name, Nickname, Description.
            pManager.AddPointParameter("List of points", "V", "Ordered list of unique points", GH_ParamAccess.list);
            // Edge output order matches the Edge-Vertex tree, so branch i describes edge i.
            pManager.AddCurveParameter("Edges", "E", "Network edges", GH_ParamAccess.list);

            // These are tree outputs: one branch per edge, or per vertex, holding the integer
            // indices into the vertex list from output 0.
            pManager.AddIntegerParameter("Edge-Vertex structure", "EV", "For each line lists both end points indices", GH_ParamAccess.tree);
            pManager.AddIntegerParameter("Vertex-Vertex structure", "VV", "For each point list all point indices connected to it (adjacency list)", GH_ParamAccess.tree);

            // Both matrices come from the same adjacency list as the Vertex-Vertex tree, so their
            // row order follows the vertex order.
            pManager.AddMatrixParameter("Adjacency matrix", "AM", "The adjacency matrix of the network", GH_ParamAccess.item);
            pManager.AddMatrixParameter("Incidency matrix", "IM", "The incidency matrix of the network", GH_ParamAccess.item);

            // Set parameters to be hidden.
            pManager.HideParameter(0);
            // Points and edges are hidden by default to avoid drawing duplicate geometry in the
            // viewport.
            pManager.HideParameter(1);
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
                // Without a model there is no graph to build, so no output is set.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The model input is not valid.");
                return;
            }

            // Do the complex calculations here -----------------------------------------------------------------------

            Graph graph = new Graph(model.Bars, model.Forces);

            // The vertex and edge lists come from the graph built from the model's bars and
            // forces, so force lines take part in the topology too.
            DA.SetDataList(0, graph.Vertices);
            DA.SetDataList(1, graph.Edges);

            DA.SetDataTree(2, graph.ShowGraphArrayIntegerConnectivity());
            DA.SetDataTree(3, graph.AdjacencyList.ShowGraphPointToPointConnectivity());

            // Set the output parameters -------------------------------------------------------------------------------
             
            DA.SetData(4, graph.AdjacencyList.AdjacencyMatrix());
            DA.SetData(5, graph.AdjacencyList.IncidencyMatrix());

        }

        /// <summary>
        /// Gets the exposure level of the component.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("5f51d4bd-2d7e-4122-bd25-bfa68a52d166");
    }
}
