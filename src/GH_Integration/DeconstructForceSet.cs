/*
 * Grasshopper component that splits a force set into its name, its application points and its
 * force vectors. SolveInstance reads one force set and outputs one, two or three points with the
 * matching vectors, according to the set's type. For any other type only the name is output.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Libra.Core;
using Libra.Properties;
using MathNet.Numerics.LinearAlgebra.Factorization;
using Rhino.Geometry;
using System;

namespace Libra.GH_Integration
{
    public class DeconstructForceSet : BaseComponent
    {
        public DeconstructForceSet()
          : base("Deconstruct Force Set", "DeconstructForceSet", "Deconstruct force set",
            ComponentCategory.Forces, Resources.icon_deconstruct_custom_forceset)
        {

        }

        #region IO
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Force Set", "F", "The force set", GH_ParamAccess.item);
            pManager[0].WireDisplay = GH_ParamWireDisplay.faint;

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Force set Name", "name", "The force set name (configuration included)", GH_ParamAccess.item);
            pManager.AddPointParameter("Involved Points", "P", "The points involved with the force set", GH_ParamAccess.list);
            pManager.AddVectorParameter("Involved Forces", "F", "The force vectors involved with the force set", GH_ParamAccess.list);
        }
        #endregion

        #region computation
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // fSet0 starts as a new ForceSet and GetData's result is not checked; the null test
            // below only guards against a null item arriving.
            ForceSet fSet0 = new ForceSet();
            DA.GetData(0, ref fSet0);

            if (fSet0 != null)
            {
                DA.SetData(0, fSet0.Name);

                // The set's type decides how many of Point1..Point3 and Force1..Force3 are read.
                if (fSet0.Type == ForceSetType.Monomial)
                {
                    DA.SetDataList(1, new Point3d[] { fSet0.Point1.Coord });
                    // Each vector is the force's direction scaled by its magnitude, so a direction
                    // of (0,0,-1) with magnitude 5 outputs (0,0,-5).
                    DA.SetDataList(2, new Vector3d[] { fSet0.Force1.Direction * fSet0.Force1.Magnitude });
                }
                else if (fSet0.Type == ForceSetType.Binomial)
                {
                    // Points and vectors are output in the same order, so index i of the points
                    // list pairs with index i of the vectors list.
                    DA.SetDataList(1, new Point3d[] { fSet0.Point1.Coord, fSet0.Point2.Coord });
                    DA.SetDataList(2, new Vector3d[] { fSet0.Force1.Direction * fSet0.Force1.Magnitude, fSet0.Force2.Direction * fSet0.Force2.Magnitude });
                }
                else if (fSet0.Type == ForceSetType.Trinomial)
                {
                    DA.SetDataList(1, new Point3d[] { fSet0.Point1.Coord, fSet0.Point2.Coord, fSet0.Point3.Coord });
                    DA.SetDataList(2, new Vector3d[] { fSet0.Force1.Direction * fSet0.Force1.Magnitude, fSet0.Force2.Direction * fSet0.Force2.Magnitude, fSet0.Force3.Direction * fSet0.Force3.Magnitude });
                }
            }

        }
        public override GH_Exposure Exposure => GH_Exposure.primary;

        public override Guid ComponentGuid => new Guid("be7a8792-4daf-4878-bbc4-93d9a2cde644");
        #endregion
    }
}
