/*
 * Component that builds a Graph from a model's bars and forces and outputs the graph's adjacency
 * and incidency matrices, each both as a matrix and as its ToString text.
 */
using System;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Libra.Core;

namespace Libra.GH_Integration
{
    /// <summary>
    /// Class that represents the topology of the Model as an amjacency and incidency matrix.
    /// </summary>
    public class ModelTopologyAsMatrix : BaseComponent
    {

        public ModelTopologyAsMatrix() : base("Model Topology", "ModelTopology",
          "Model Topology As Matrix", ComponentCategory.Model, GH_Exposure.quarternary, Properties.Resources.icon_model_topology) { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Model", "Model", "A model object", GH_ParamAccess.item);
            pManager[0].WireDisplay = GH_ParamWireDisplay.hidden;          
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMatrixParameter("Adjacency matrix", "AdjacencyMatrix", "The model adjacency matrix", GH_ParamAccess.item);
            pManager.AddMatrixParameter("Incidency matrix", "IncidencyMatrix", "The model incidency matrix", GH_ParamAccess.item);
            pManager.AddTextParameter("Adjacency", "AdjacencyText", "The model adjacency as text", GH_ParamAccess.item);
            pManager.AddTextParameter("Incidency", "IncidencyText", "The model incidency as text", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Try to retrieve the truss
            Model Model_obj;
            // If no Model can be read from input 0, a warning is raised and none of the four
            // outputs is set.
            if (!DA.TryGetItem<Model>(0, out Model_obj))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The model input is not valid.");
                return;
            }

            // The graph is rebuilt on every solve from both the bars and the forces of the model.
            var graph = new Graph(Model_obj.Bars, Model_obj.Forces);
            DA.SetData(0, graph.AdjacencyList.AdjacencyMatrix());
            DA.SetData(1, graph.AdjacencyList.IncidencyMatrix());
            // The text outputs call the matrix methods again instead of reusing the matrices sent
            // to outputs 0 and 1.
            DA.SetData(2, graph.AdjacencyList.AdjacencyMatrix().ToString());
            DA.SetData(3, graph.AdjacencyList.IncidencyMatrix().ToString());
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("161EF636-A387-4001-BC74-47F3A63613A2"); }
        }

    }
}
