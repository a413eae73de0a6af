using Grasshopper.Kernel;
using Libra.Core;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Libra.GH_Integration
{
    /// <summary>
    /// A grasshopper component to select a force in the model
    /// </summary>
    public class SelectForce : BaseComponent
    {
        /// <summary>
        /// Constructs a new instance of the SelectForce class.
        /// </summary>
        public SelectForce() : base("Select Force", "SelectForce", "Retrieves a force from the Form Diagram", ComponentCategory.Model, Properties.Resources.icon_select_force)
        {
        }

        /// <summary>
        /// Registers the input parameters for this component.
        /// </summary>
        /// <param name="pManager">The input parameter manager.</param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Add input options to the component with its description: Data Type, Access Type, Name, Nickname, Description; except for necessary items.
            pManager.AddGenericParameter("Model", "M", "The Model from which the force must be retrieved", GH_ParamAccess.item);
            // Only a double between 0 and 1 is accepted by SolveInstance; any other input type
            // leads to the "not valid" error.
            pManager.AddGenericParameter("Identifier", "i", "The identifier of the force to be retrieved: an integer id, a string name (starting with or without 'F_' , a browsing double between 0 and 1, or the object itself) ", GH_ParamAccess.item);


            // Only the model wire is faint; the identifier wire keeps the default display.
            pManager[0].WireDisplay = GH_ParamWireDisplay.faint;
        }

        /// <summary>
        /// Registers the output parameters for this component.
        /// </summary>
        /// <param name="pManager">The output parameter manager.</param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Add output options for the component: Data Type, Access Type, Name, Nickname, Description.
            pManager.AddGenericParameter("Force object", "force", "The retrieved force", GH_ParamAccess.item);
            // The name, anchor, direction and magnitude outputs are all read from the same
            // selected force.
            pManager.AddTextParameter("Force name", "name", "The name of the force", GH_ParamAccess.item);
            pManager.AddGenericParameter("Anchor node object", "node", "The node at which the force is anchored", GH_ParamAccess.item);
            pManager.AddVectorParameter("Force direction", "direction", "The direction vector of the force", GH_ParamAccess.item);
            // The magnitude is signed: positive when IsPushing is true, otherwise negated.
            pManager.AddNumberParameter("Force magnitude", "magnitude", "The force magnitude, positive if the force is pushing, negative otherwise", GH_ParamAccess.item);
        }

        /// <summary>
        /// Contains the actual algorithm which will be applied to the input values
        /// </summary>
        /// <param name="DA">The data access object.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The painter is reset before any early return, so an invalid input also clears the
            // previous highlight.
            painter.Init();   

            // Collect data and check for possible errors -------------------------------------------------------------

            if (!GH_Converter.TryGetItem(DA, 0, out ModelWithDomain model))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The model input is not valid.");
                return;
            }

            Force force;
            // The identifier is read as a double, so an integer wire converts to a double here as
            // well.
            if (GH_Converter.TryGetItem(DA, 1, out double identifier))
            {
                // Both bounds are inclusive: 0 selects the first force and 1 selects the last.
                if (identifier >= 0 && identifier <= 1.0)
                {
                    // index for browsing
                    List<Force> allForces = model.ForceIdToObjects();
                    if (allForces.Count == 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The model holds no interim forces to select.");
                        return;
                    }
                    // The value is remapped from 0..1 to 0..Count-1 and then rounded. For example,
                    // with 5 forces, 0.5 maps to 2.0, which is index 2, and 0.6 maps to 2.4, which
                    // rounds to index 2. Convert.ToInt32 rounds halves to even, so with 4 forces,
                    // 0.5 maps to 1.5, which becomes index 2.
                    force = allForces[Convert.ToInt32(identifier.RemapValue(0.0, 1.0, 0.0, allForces.Count - 1))];
                }
                else
                {
                    // Values outside 0..1 are rejected, so they are never treated as a force id.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The identifier input is a double that is not comprised between 0 and 1");
                    return;
                }
                    
            }
            else
            {
                // This is reached when the identifier cannot be read as a number.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The identifier input is not valid.");
                return;
            }

            // Set the output parameters -------------------------------------------------------------------------------

            DA.SetData(0, force);
            // The outputs are set before drawing, so the data is available even if display work
            // follows.
            DA.SetData(1, force.Name);
            DA.SetData(2, force.Anchor);
            DA.SetData(3, force.Direction);
            DA.SetData(4, force.IsPushing ? force.Magnitude : -force.Magnitude);


            //Display
            painter.BuildForce(force, true);

            // The anchor node is highlighted along with the force.
            painter.BuildNode(force.Anchor, true);

            // Each edge of the force is drawn with both end nodes. A node shared by several edges
            // is built once per edge.
            foreach (Edge edge in force.Edges)
            {
                painter.BuildEdge(edge, true, true, true);
                painter.BuildNode(edge.Topo_a, true);
                painter.BuildNode(edge.Topo_b, true);
            }
        }

        /// <summary>
        /// Gets the exposure level of the component.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("87a1889c-6b50-402e-afdd-34a1d252994d");

    }
}
