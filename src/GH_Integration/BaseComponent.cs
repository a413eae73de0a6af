using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino;
using Rhino.Geometry;
using Rhino.Display;

namespace Libra.GH_Integration
{
    /// <summary>
    /// Base class for components in this assembly. Adds the painter's geometry
    /// to the clipping box, the viewport preview and baking
    /// </summary>
    public abstract class BaseComponent : GH_Component
    {
        /// <summary>
        /// Collects geometry during a solve; it is cleared before each solve and drawn, bounded and
        /// baked afterwards.
        /// </summary>
        protected Painter painter;
        private readonly Bitmap icon = null;
        private readonly GH_Exposure exposure = GH_Exposure.primary;

        /// <summary>
        /// Every component lands in the Libra tab, with the subcategory enum name as its panel.
        /// </summary>
        public BaseComponent(string _componentName, string _nickname, string _description, ComponentCategory _subcategory, Bitmap _icon)
            : base(_componentName, _nickname, _description, "Libra", _subcategory.ToString())
        {
            icon = _icon;
            painter = new Painter();
           
        }

        /// <summary>
        /// As above, with the toolbar exposure the component reports.
        /// </summary>
        public BaseComponent(string _componentName, string _nickname, string _description, ComponentCategory _subcategory, GH_Exposure _exposure, Bitmap _icon)
            : this(_componentName, _nickname, _description, _subcategory, _icon)
        {
            exposure = _exposure;
        }

        public override GH_Exposure Exposure => exposure;

        // clears the painter before each solution
        protected override void BeforeSolveInstance()
        {
            // Clearing first stops geometry from earlier solutions from building up.
            painter.Clear();
        }

        public override void CreateAttributes()
        {
            m_attributes = new BaseComponentAttributes(this);
        }

        // bounding box including the painter's geometry
        public override BoundingBox ClippingBox
        {
            // Includes the painter geometry so the viewport's clipping range covers it.
            get { return BoundingBox.Union(base.ClippingBox, painter.BoundingBox); }
        }

        // draws the painter's geometry
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            base.DrawViewportWires(args);
            painter.Draw(args);
        }

        // bakes the painter's geometry
        public override void BakeGeometry(RhinoDoc doc, List<Guid> obj_ids)
        {
          
            // Only painter geometry is baked; the base bake is not called.
            painter.Bake(doc, obj_ids);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return icon; }
        }
    }
}
