using System;
using System.Windows.Forms;
using System.Drawing;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;

using Rhino.Geometry;

namespace Libra.GH_Integration
{
  /// <summary>
  /// Each conversion reads only indices 0, 1 and 2, so an array needs at least three elements: a
  /// shorter one throws IndexOutOfRangeException, and extra elements are ignored.
  /// </summary>
  internal static class GooUtilities
  {
    internal static Point3d DoubleArrayToPoint3d(double[] array)
    {
      return new Point3d(array[0], array[1], array[2]);
    }

    internal static Core.Coord3D DoubleArrayToVector(double[] array)
    {
      return new Core.Coord3D(array[0], array[1], array[2]);
    }

    internal static double[] Point3dToDoubleArray(Point3d pt)
    {
      return new double[3] { pt.X, pt.Y, pt.Z };
    }

    internal static double[] Vector3dToDoubleArray(Vector3d vec)
    {
      return new double[3] { vec.X, vec.Y, vec.Z };
    }

    internal static double[] VectorToDoubleArray(Core.Coord3D coord)
    {
      return new double[3] { coord.X, coord.Y, coord.Z };
    }
  }


  /// <summary>
  /// Provides a Palette effect you can enable or disable through your component attributes.
  /// </summary>
  internal class BaseComponentAttributes : GH_ComponentAttributes
  {
    internal BaseComponentAttributes(IGH_Component component) : base(component) { }

    protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
    {
      if (channel == GH_CanvasChannel.Wires)
      {
        // Mutate the standard palette and render the component as normal:
        GH_PaletteStyle old = GH_Skin.palette_normal_standard;
        // GH_Skin.palette_normal_standard is a global setting, so it is replaced only for this one
        // base.Render call and then put back; any component drawn while the swap is in place uses
        // this colour.
        GH_Skin.palette_normal_standard = new GH_PaletteStyle(Color.FromArgb(115, 173, 175),
            Color.Black, Color.Black);
        base.Render(canvas, graphics, channel);
        GH_Skin.palette_normal_standard = old;
      }
      else
      {
        // Render any other channel as normal:
        base.Render(canvas, graphics, channel);
      }
    }
  }


  /// <summary>
  /// Provides a single button interface that can be toggled On and Off.
  /// </summary>
  public abstract class OneButtonComponent : BaseComponent
  {
    private bool _toggleDataSource = false;

    /// <summary>
    /// Constructor
    /// </summary>
    public OneButtonComponent(string _componentName, string _nickname, string _description, ComponentCategory _subcategory,
      GH_Exposure _exposure, Bitmap _icon) : base(_componentName, _nickname, _description, _subcategory, _exposure, _icon)
    {
    }

    /// <summary>
    /// Toggle state of button 1.
    /// </summary>
    public bool toggleDataSource
    {
      get
      {
        return _toggleDataSource;
      }
      set
      {
        
        // Setting the flag does not recompute anything; the caller must call ForceExpireSolution
        // to make a change take effect.
        _toggleDataSource = value;
      }
    }

    /// <summary>
    /// Create custom attributes.
    /// </summary>
    public override void CreateAttributes()
    {
      m_attributes = new OneButtonComponentAttributes(this);
    }

    /// <summary>
    /// Expire the solution so the component recomputes.
    /// </summary>
    public void ForceExpireSolution()
    {
      ExpireSolution(true);
    }

    public override bool Write(GH_IO.Serialization.GH_IWriter writer)
    {
      // The toggle is stored under the key "fa", and Read must use the same key to restore it.
      writer.SetBoolean("fa", this.toggleDataSource);
      return base.Write(writer);
    }

    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {
      // TryGetBoolean leaves the field at false when a saved file has no "fa" entry.
      reader.TryGetBoolean("fa", ref this._toggleDataSource);
      return base.Read(reader);
    }
  }

  /// <summary>
  /// Custom attributes class.
  /// </summary>
  internal class OneButtonComponentAttributes : BaseComponentAttributes
  {
    
    public OneButtonComponentAttributes(GH_Component owner) : base(owner)
    {
    }

    private Rectangle ButtonBounds { get; set; }

    /// <summary>
    /// Layout component from scratch.
    /// </summary>
    protected override void Layout()
    {
      // Get default bounds.
      base.Layout();

      // Build bounds.
      Rectangle rec0 = GH_Convert.ToRectangle(Bounds);
      // Grow the component by 31 pixels to make room for a button strip under the default body.
      rec0.Height += 31;

      Rectangle rec1 = rec0;
      // The button takes the bottom 31 pixels, and its 30-pixel height leaves one pixel above it.
      // Inflate(-2, -2) then shrinks each side by 2, so a 100-wide strip gives a 96 by 26 button.
      rec1.Y = rec1.Bottom - 31;
      rec1.Height = 30;
      rec1.Inflate(-2, -2);

      // Assign to attributes.
      Bounds = rec0;
      ButtonBounds = rec1;
    }

    /// <summary>
    /// Render component.
    /// </summary>
    protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
    {
      // Call the base class's Render method to draw the component:
      base.Render(canvas, graphics, channel);

      // Mess with the palette:
      if (channel == GH_CanvasChannel.Objects)
      {
        GH_PaletteStyle old = GH_Skin.palette_normal_standard;
        GH_Skin.palette_normal_standard = new GH_PaletteStyle(Color.FromArgb(115, 173, 175),
            Color.Black, Color.Black);
        // On the Objects channel the base draw has already run once above, and it runs again here
        // with the swapped palette before the button is added on top.
        base.Render(canvas, graphics, channel);
        GH_Skin.palette_normal_standard = old;

        // Render button.
        GH_Capsule button;

        // When the toggle is true the button reads "Done" in grey; when it is false it reads "Run"
        // in black.
        if (((OneButtonComponent)Owner).toggleDataSource)
        {
          button = GH_Capsule.CreateTextCapsule(ButtonBounds, ButtonBounds,
            GH_Palette.Grey, "Done", 2, 0);
        }
        else
        {
          button = GH_Capsule.CreateTextCapsule(ButtonBounds, ButtonBounds,
            GH_Palette.Black, "Run", 2, 0);
        }

        button.Render(graphics, Selected, Owner.Locked, false);
        // A new capsule is created on every render, so each one is disposed once it has been
        // drawn.
        button.Dispose();
      }
    }

    /// <summary>
    /// Process mouse down to detect "double click" on button.
    /// </summary>
    public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
    {
      // Only a left double-click inside the button flips the toggle and recomputes; single clicks
      // and clicks elsewhere do nothing here.
      if (e.Clicks == 2 && e.Button == MouseButtons.Left)
      {
        if (((RectangleF)ButtonBounds).Contains(e.CanvasLocation))
        {
          ((OneButtonComponent)Owner).toggleDataSource = !((OneButtonComponent)Owner).toggleDataSource;
          ((OneButtonComponent)Owner).ForceExpireSolution();
        }
      }

      // The event always goes on to the base, so normal selection and dragging keep working, even
      // after a button double-click.
      return base.RespondToMouseDown(sender, e);
    }
  }
}
