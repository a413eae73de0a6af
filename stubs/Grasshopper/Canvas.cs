// Stand-in for Grasshopper's canvas, attributes and special objects (not the real host). Drawing goes
// to the System.Drawing.Graphics it is handed; sliders, value lists, toggles and buttons send their
// value to their recipients when the document solves.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Base;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace Grasshopper.GUI.Canvas
{
    public enum GH_CanvasChannel { Wires, Objects }
    public enum GH_ObjectResponse { Ignore, Handled, Capture, Release }
    public enum GH_Palette { Grey, Black }

    public class GH_Canvas
    {
        public GH_Document Document { get; set; }
        /// <summary>Where the objects draw when the canvas renders.</summary>
        public Graphics Graphics { get; set; }
        /// <summary>Renders every object of the document, channel by channel, on <see cref="Graphics"/>.</summary>
        public void Render()
        {
            foreach (GH_CanvasChannel channel in Enum.GetValues(typeof(GH_CanvasChannel)))
                foreach (var o in Document?.Objects ?? new IGH_DocumentObject[0]) o.Attributes.RenderToCanvas(this, channel);
        }
    }

    public class GH_PaletteStyle
    {
        /// <summary>
        /// This stub drops the text colour; Grasshopper's palette style keeps it as a Text
        /// property.
        /// </summary>
        public GH_PaletteStyle(Color fill, Color edge, Color text) { Fill = fill; Edge = edge; }
        public Color Fill { get; }
        public Color Edge { get; }
    }

    public static class GH_Skin
    {
        public static GH_PaletteStyle palette_normal_standard = new GH_PaletteStyle(Color.FromArgb(200, 200, 200), Color.Black, Color.Black);
    }

    public class GH_Capsule : IDisposable
    {
        private Rectangle box;
        private GH_Palette palette;
        private string text;
        /// <summary>
        /// This stub ignores the text box, highlight and radius and renders a plain rectangle,
        /// whereas Grasshopper draws a rounded capsule.
        /// </summary>
        public static GH_Capsule CreateTextCapsule(Rectangle box, Rectangle textbox, GH_Palette palette, string text, int highlight, int radius) =>
            new GH_Capsule { box = box, palette = palette, text = text };
        public void Render(Graphics G, bool selected, bool locked, bool hidden)
        {
            Color fill = palette == GH_Palette.Black ? Color.Black : palette == GH_Palette.Grey ? Color.Gray : GH_Skin.palette_normal_standard.Fill;
            using (var b = new SolidBrush(fill)) G.FillRectangle(b, box);
            G.DrawRectangle(selected ? Pens.Green : Pens.Black, box);
            using (var f = new Font(FontFamily.GenericSansSerif, 7)) G.DrawString(text ?? "", f, Brushes.White, box.Location);
        }
        public void Dispose() { }
    }
}

namespace Grasshopper.GUI
{
    public class GH_CanvasMouseEvent
    {
        public GH_CanvasMouseEvent(PointF canvasLocation, MouseButtons button, int clicks)
        {
            CanvasLocation = canvasLocation; Button = button; Clicks = clicks;
        }
        public PointF CanvasLocation { get; }
        public MouseButtons Button { get; }
        public int Clicks { get; }
    }
}

namespace Grasshopper.GUI.Base
{
    public class GH_SliderBase
    {
        public decimal Minimum { get; set; } = 0;
        public decimal Maximum { get; set; } = 1;
        public int DecimalPlaces { get; set; } = 3;
        public decimal Value { get; set; }
    }
}

namespace Grasshopper.Kernel.Attributes
{
    public abstract class GH_Attributes<T> : IGH_Attributes where T : IGH_DocumentObject
    {
        protected GH_Attributes(T owner) { Owner = owner; }
        public T Owner { get; }
        public PointF Pivot { get; set; }
        public RectangleF Bounds { get; set; }
        public bool Selected { get; set; }
        public void ExpireLayout() { }
        public void PerformLayout() => Layout();
        protected virtual void Layout() { Bounds = new RectangleF(Pivot.X - 50, Pivot.Y - 20, 100, 40); }
        protected virtual void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            if (channel != GH_CanvasChannel.Objects || graphics == null) return;
            using (var b = new SolidBrush(GH_Skin.palette_normal_standard.Fill)) graphics.FillRectangle(b, Bounds);
            using (var p = new Pen(GH_Skin.palette_normal_standard.Edge)) graphics.DrawRectangle(p, Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height);
        }
        public void RenderToCanvas(GH_Canvas canvas, GH_CanvasChannel channel) => Render(canvas, canvas.Graphics, channel);
        public virtual GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
        public virtual GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
        public virtual GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
    }

    public class GH_ComponentAttributes : GH_Attributes<IGH_Component>
    {
        public GH_ComponentAttributes(IGH_Component owner) : base(owner) { }
        protected override void Layout()
        {
            int rows = Math.Max(Owner.Params.Input.Count, Owner.Params.Output.Count);
            Bounds = new RectangleF(Pivot.X - 50, Pivot.Y - 10 * rows - 10, 100, 20 * rows + 20);
        }
    }
}

namespace Grasshopper.Kernel.Special
{
    public class GH_NumberSlider : GH_Param<GH_Number>
    {
        public GH_NumberSlider() : base(new GH_InstanceDescription { NickName = "slider" }) { }
        public GH_SliderBase Slider { get; } = new GH_SliderBase();
        public bool SetSliderValue(decimal val)
        {
            Slider.Value = Math.Round(Math.Max(Slider.Minimum, Math.Min(Slider.Maximum, val)), Slider.DecimalPlaces);
            return true;
        }
        public override void CollectData()
        {
            VolatileData.Clear();
            VolatileData.Add(Slider.DecimalPlaces == 0 ? new GH_Integer((int)Slider.Value) : (IGH_Goo)new GH_Number((double)Slider.Value));
        }
    }

    public class GH_ValueListItem
    {
        public GH_ValueListItem(string name, string expression) { Name = name; Expression = expression; }
        public string Name { get; set; }
        public string Expression { get; set; }
        public bool Selected { get; set; }
        /// <summary>The expression evaluated: a whole number, a number, or quoted text.</summary>
        public IGH_Goo Value
        {
            get
            {
                // This stub reads only a whole number or a number and treats anything else as text
                // with quotes trimmed, whereas Grasshopper evaluates the expression.
                var inv = System.Globalization.CultureInfo.InvariantCulture;
                string e = Expression.Trim();
                if (int.TryParse(e, System.Globalization.NumberStyles.Integer, inv, out int i)) return new GH_Integer(i);
                if (double.TryParse(e, System.Globalization.NumberStyles.Float, inv, out double d)) return new GH_Number(d);
                return new GH_String(e.Trim('"'));
            }
        }
    }

    public class GH_ValueList : GH_Param<IGH_Goo>
    {
        public GH_ValueList() : base(new GH_InstanceDescription()) { }
        public List<GH_ValueListItem> ListItems { get; } = new List<GH_ValueListItem>();
        public List<GH_ValueListItem> SelectedItems
        {
            get
            {
                var s = ListItems.Where(i => i.Selected).ToList();
                return s.Count > 0 || ListItems.Count == 0 ? s : new List<GH_ValueListItem> { ListItems[0] };
            }
        }
        public void SelectItem(int index)
        {
            for (int i = 0; i < ListItems.Count; i++) ListItems[i].Selected = i == index;
        }
        public override void CollectData()
        {
            VolatileData.Clear();
            VolatileData.AddRange(SelectedItems.Select(i => i.Value));
        }
    }

    public class GH_BooleanToggle : GH_Param<GH_Boolean>
    {
        public GH_BooleanToggle() : base(new GH_InstanceDescription { NickName = "toggle" }) { }
        public bool Value { get; set; }
        public override void CollectData() { VolatileData.Clear(); VolatileData.Add(new GH_Boolean(Value)); }
    }

    public class GH_ButtonObject : GH_Param<GH_Boolean>
    {
        public GH_ButtonObject() : base(new GH_InstanceDescription()) { }
        /// <summary>True while the button is held down.</summary>
        public bool ButtonDown { get; set; }
        public override void CollectData() { VolatileData.Clear(); VolatileData.Add(new GH_Boolean(ButtonDown)); }
    }

    public class GH_Group : GH_DocumentObject
    {
        public GH_Group() : base(new GH_InstanceDescription()) { }
        public override Guid ComponentGuid => GetType().GUID;
        public Color Colour { get; set; }
        public List<Guid> ObjectIDs { get; } = new List<Guid>();
        public void AddObject(Guid id) { if (!ObjectIDs.Contains(id)) ObjectIDs.Add(id); }
        public void ExpireCaches() { }
    }
}

namespace GalapagosComponents
{
    /// <summary>Galapagos' gene pool: the numbers (genes) that reach it are handed on as a list.</summary>
    public class GalapagosGeneListObject : GH_PersistentParam<GH_Number>
    {
        public GalapagosGeneListObject() : base(new GH_InstanceDescription()) { }
    }
}

namespace Galapagos { internal static class NamespacePlaceholder { } }
