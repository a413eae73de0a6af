/*
 * Adds a slider strip below a component and turns left-button presses and drags inside it into
 * values passed to the setValue callback. Layout reserves the strip and stores its rectangle in
 * SliderBounds, which Render, the mouse handlers and Slide all read. The value field holds the
 * last value set and drives both the drawn marker and the label. A press inside the strip starts a
 * drag and captures the mouse, later moves keep calling Slide until the release, and each Slide
 * call expires the owner's solution.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;

namespace Libra.GH_Integration
{
  /// <summary>
  /// Draws a labelled slider under the component; a click or a drag on it sets the value,
  /// rounded to the given digits and kept within the range, and recomputes the component.
  /// </summary>
  internal class SliderUIAttributes : BaseComponentAttributes
  {
    private readonly Action<double> setValue;
    private readonly int digits;
    private readonly string label;
    private readonly double minimum;
    private readonly double maximum;
    private double value;
    private bool dragging;

    public SliderUIAttributes(GH_Component owner, Action<double> setValue, Action<double, double> setMinMax,
      double value, double minimum, double maximum, int digits, string label) : base(owner)
    {
      this.setValue = setValue;
      this.value = value;
      this.minimum = minimum;
      this.maximum = maximum;
      this.digits = digits;
      this.label = label;
    }

    internal Rectangle SliderBounds { get; private set; }

    /// <summary>
    /// Grows the component by a 24-pixel strip that holds the slider.
    /// </summary>
    protected override void Layout()
    {
      base.Layout();

      Rectangle rec0 = GH_Convert.ToRectangle(Bounds);
      rec0.Height += 24;

      Rectangle rec1 = rec0;
      // rec0.Bottom already includes the added 24 pixels, so this puts the strip along the new
      // bottom edge.
      rec1.Y = rec1.Bottom - 24;
      rec1.Height = 24;
      // Shrinks the strip by 4 pixels on every side, so a 100-wide strip becomes a 92 by 16 rail.
      rec1.Inflate(-4, -4);

      Bounds = rec0;
      SliderBounds = rec1;
    }

    protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
    {
      base.Render(canvas, graphics, channel);

      if (channel == GH_CanvasChannel.Objects)
      {
        Rectangle rail = SliderBounds;
        // Maps the value onto the rail: with a range of 0 to 10, a value of 2.5 and a 92-pixel
        // rail, the marker sits 23 pixels from the left.
        float x = rail.X + (float)((value - minimum) / (maximum - minimum)) * rail.Width;
        graphics.FillRectangle(Brushes.White, rail);
        graphics.DrawRectangle(Pens.Black, rail);
        graphics.FillRectangle(Brushes.Black, x - 2, rail.Y, 4, rail.Height);
        using (var font = new Font(FontFamily.GenericSansSerif, 6))
        {
          graphics.DrawString(label + ": " + value.ToString("F" + digits), font, Brushes.Black, rail.X + 2, rail.Y + 2);
        }
      }
    }

    public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
    {
      // Only left presses inside the rail start a drag; any other press goes to the base
      // attributes.
      if (e.Button == MouseButtons.Left && ((RectangleF)SliderBounds).Contains(e.CanvasLocation))
      {
        dragging = true;
        Slide(e.CanvasLocation.X);
        return GH_ObjectResponse.Capture;
      }
      return base.RespondToMouseDown(sender, e);
    }

    public override GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e)
    {
      if (!dragging) return base.RespondToMouseMove(sender, e);
      Slide(e.CanvasLocation.X);
      return GH_ObjectResponse.Handled;
    }

    public override GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e)
    {
      if (!dragging) return base.RespondToMouseUp(sender, e);
      dragging = false;
      return GH_ObjectResponse.Release;
    }

    /// <summary>
    /// Sets the value under the given canvas position and recomputes the owner.
    /// </summary>
    private void Slide(float x)
    {
      // Clamping the fraction to 0..1 means drags past either end give the minimum or maximum; x =
      // 46 on a rail at 0 that is 92 wide gives 0.5, so a 0..10 range yields 5.
      double share = Math.Max(0, Math.Min(1, (x - SliderBounds.X) / (double)SliderBounds.Width));
      value = Math.Round(minimum + share * (maximum - minimum), digits);
      setValue(value);
      // Passing true asks for an immediate recompute, so the owner solves again with the new
      // value.
      Owner.ExpireSolution(true);
    }
  }
}
