/*
 * Grasshopper parameter of ModelGoo values under the Libra › Model category; as a persistent
 * parameter it can keep models internalized in the document.
 */
using System.Drawing;


using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;

using Rhino.Geometry;
using Libra.Core;

using GH_IO.Serialization;
using System;
using System.Collections.Generic;
using Grasshopper.GUI.Canvas;

namespace Libra.GH_Integration
{
    /// <summary>
    /// Model interoperable parameter
    /// </summary>
    public class ModelParam : GH_PersistentParam<ModelGoo>
    {
        public ModelParam() : base(new GH_InstanceDescription("Internalize Model", "InternalizeModel", "Model as an internalized parameter", "Libra", "Model")) { }

        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.icon_model_param;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("4D3E5012-FA0E-4BCE-8F95-0EEF9DFA22C4"); }
        }

        /// <summary>
        /// Set Multiple returns accept without touching the list, so that menu action leaves the
        /// stored values as they are.
        /// </summary>
        protected override GH_GetterResult Prompt_Plural(ref List<ModelGoo> values)
        { return GH_GetterResult.accept; }

        /// <summary>
        /// Set One returns cancel, so choosing a single value from the menu is abandoned.
        /// </summary>
        protected override GH_GetterResult Prompt_Singular(ref ModelGoo value)
        { return GH_GetterResult.cancel; }
    }
}
