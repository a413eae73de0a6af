/*
 * Grasshopper component with no outputs that draws the forces of one force set through the shared
 * painter. It makes one call per force, according to whether the set is monomial, binomial or
 * trinomial.
 */
using Grasshopper.Kernel;
using Libra.Core;
using Libra.Properties;
using System;

namespace Libra.GH_Integration
{
    public class VisualizeForceSet : BaseComponent
    {

        public VisualizeForceSet()
          : base("Visualize Force Set", "VisualizeForceSet", "Visualize a force set by highlighting its forces",
            ComponentCategory.Forces, Resources.icon_visualize_forceset)
        {

        }

        #region IO
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Force Set", "F", "Force set to visualize", GH_ParamAccess.item);
            pManager[0].WireDisplay = GH_ParamWireDisplay.faint;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
        }
        #endregion

        #region Computation
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The painter is initialized before the input is read, so this still runs when no
            // force set arrives and the method returns.
            painter.Init();

            ForceSet fSet = new ForceSet();
            if (!DA.GetData(0, ref fSet)) return;

            // Each force of the set is passed to the painter with the same true flag. Types other
            // than the three handled here draw nothing beyond the initialization above.
            if (fSet.Type == ForceSetType.Monomial)
            {
                painter.BuildForce(fSet.Force1, true);
            }
            else if (fSet.Type == ForceSetType.Binomial)
            {
                painter.BuildForce(fSet.Force1, true);
                painter.BuildForce(fSet.Force2, true);
            }
            else if (fSet.Type == ForceSetType.Trinomial)
            {
                painter.BuildForce(fSet.Force1, true);
                painter.BuildForce(fSet.Force2, true);
                painter.BuildForce(fSet.Force3, true);
            }
        }
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        public override Guid ComponentGuid => new Guid("7073D92D-77A7-45F5-86D1-F89CD0D9419C");
        #endregion
    }
}
