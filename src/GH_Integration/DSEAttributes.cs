/*
 * Adds canvas behaviour to the DSEComponent. A double-click on the component body opens a
 * DSEWindow for it, but only once both of its first two inputs are wired. Rendering adds a rounded
 * label box above the component. RoundedRectangle supplies the GraphicsPath for that box. All of
 * its overloads lead to the six-argument Create, which fills in a radius of 5 and all four corners
 * when they are omitted.
 */
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel;
using Grasshopper.GUI.Gradient;
using System.Drawing.Drawing2D;
using Grasshopper.Kernel.Special;
using Grasshopper;

namespace Libra.GH_Integration
{
   

    public class DSEAttributes : Grasshopper.Kernel.Attributes.GH_ComponentAttributes
        
    {
        /// <summary>
        /// Typed reference to the same component as the base Owner, so the window can be built from
        /// a DSEComponent without a cast.
        /// </summary>
        public DSEComponent MyOwner { get; private set; }
        /// <summary>
        /// Holds only the most recently opened window; each qualifying double-click builds and
        /// shows a new one.
        /// </summary>
        private DSEWindow myMainWindow;
      
        public DSEAttributes(DSEComponent owner)
            : base(owner) 
        {
            MyOwner = owner;
            
        }

        public override Grasshopper.GUI.Canvas.GH_ObjectResponse RespondToMouseDoubleClick(Grasshopper.GUI.Canvas.GH_Canvas sender, Grasshopper.GUI.GH_CanvasMouseEvent e)
        {
            // Double-clicks outside the content box, such as on parameter grips, fall through to
            // Ignore so the default handling stays in place.
            if (this.ContentBox.Contains(e.CanvasLocation))
            {
                var ownergh = this.Owner;
                // Inputs 0 and 1 must each have at least one source; with either unwired the click
                // is ignored and no window opens.
                if (ownergh.Params.Input[0].SourceCount > 0 && ownergh.Params.Input[1].SourceCount > 0)
                {
                    myMainWindow = new DSEWindow(this.MyOwner);
                    myMainWindow.Show();
                    return GH_ObjectResponse.Handled;
                }
            }

            return GH_ObjectResponse.Ignore;
        }


        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            GH_PaletteStyle old=null;
            
            // The palette swap and the label box happen only in the Wires channel; other channels
            // go straight to base.Render.
            if (channel == GH_CanvasChannel.Wires)
            {
                // The global standard palette is saved here and restored after base.Render, so the
                // teal style applies only to drawing done inside that call.
                old = GH_Skin.palette_normal_standard;
                GH_Skin.palette_normal_standard = new GH_PaletteStyle(System.Drawing.Color.FromArgb(115, 173, 175),System.Drawing.Color.Black,System.Drawing.Color.Black);
                Pen pen = new Pen(Brushes.Black, 1); 
                // The box is 24 units tall and starts 13 above the component's top edge, so it
                // runs 11 units down into the component bounds.
                GraphicsPath path = RoundedRectangle.Create((int)this.Bounds.Location.X, (int)this.Bounds.Y-13, (int)this.Bounds.Width,24, 3);
                graphics.DrawPath(pen, path);
                System.Drawing.Font font = new Font(GH_FontServer.Standard.FontFamily, 5f, FontStyle.Italic);
                                System.Drawing.StringFormat format = new System.Drawing.StringFormat();
                                format.Alignment = StringAlignment.Center;
                                format.LineAlignment = StringAlignment.Center;
                                format.Trimming = StringTrimming.EllipsisCharacter;

                
                                // The text is centred horizontally on the component and placed 6
                                // units above its top edge, about the middle of the part of the
                                // box that lies outside the bounds.
                                graphics.DrawString("doubleclick icon", font, Brushes.Black, (int)(this.Bounds.Location.X + this.Bounds.Width / 2f), (int)this.Bounds.Location.Y - 6, format);


                // Every render pass in this channel creates new GDI objects, so each one is
                // disposed before leaving the block.
                format.Dispose();
                font.Dispose();
                path.Dispose();
                pen.Dispose();

            }
            base.Render(canvas, graphics, channel);
            if (channel == GH_CanvasChannel.Wires)
            {
                GH_Skin.palette_normal_standard = old;
            }
        }
        
    }
    /// <summary>
    /// All members are static; the abstract modifier only prevents instances.
    /// </summary>
    public abstract class RoundedRectangle
    {
        /// <summary>
        /// Bit flags: corners combine with |, and All (15) is the sum of the four single-corner
        /// values.
        /// </summary>
        public enum RectangleCorners
        {
            None = 0,
            TopLeft = 1,
            TopRight = 2,
            BottomLeft = 4,
            BottomRight = 8,
            All = 15
        }

        /// <summary>
        /// Traces the outline clockwise from the top-left corner. Each flagged corner becomes a
        /// quarter arc inside a 2*radius square, and each unflagged one becomes two lines meeting
        /// at the square corner. Straight edges join the corners. For Create(0, 0, 100, 24, 3,
        /// All), the top edge runs from x 3 to 97 and the top-right arc sits in the 6 by 6 square
        /// at (94, 0).
        /// </summary>
        public static GraphicsPath Create(int x, int y, int width, int height,
                                          int radius, RectangleCorners corners)
        {
            int xw = x + width;
            int yh = y + height;
            int xwr = xw - radius;
            int yhr = yh - radius;
            int xr = x + radius;
            int yr = y + radius;
            int r2 = radius * 2;
            int xwr2 = xw - r2;
            int yhr2 = yh - r2;

            GraphicsPath path = new GraphicsPath();
            path.StartFigure();
            // Each corner test masks its own flag, so other bits set in corners don't affect it.
            if ((RectangleCorners.TopLeft & corners) == RectangleCorners.TopLeft)
                path.AddArc(x, y, r2, r2, 180, 90);
            else
            {
                path.AddLine(x, yr, x, y);
                path.AddLine(x, y, xr, y);
            }
            path.AddLine(xr, y, xwr, y);
            if ((RectangleCorners.TopRight & corners) == RectangleCorners.TopRight)
                path.AddArc(xwr2, y, r2, r2, 270, 90);
            else
            {
                path.AddLine(xwr, y, xw, y);
                path.AddLine(xw, y, xw, yr);
            }
            path.AddLine(xw, yr, xw, yhr);
            if ((RectangleCorners.BottomRight & corners) == RectangleCorners.BottomRight)
                path.AddArc(xwr2, yhr2, r2, r2, 0, 90);
            else
            {
                path.AddLine(xw, yhr, xw, yh);
                path.AddLine(xw, yh, xwr, yh);
            }
            path.AddLine(xwr, yh, xr, yh);
            if ((RectangleCorners.BottomLeft & corners) == RectangleCorners.BottomLeft)
                path.AddArc(x, yhr2, r2, r2, 90, 90);
            else
            {
                path.AddLine(xr, yh, x, yh);
                path.AddLine(x, yh, x, yhr);
            }
            path.AddLine(x, yhr, x, yr);
            // Closing the figure joins the last left-edge line back to the start of the first
            // corner.
            path.CloseFigure();
            return path;
        }

        public static GraphicsPath Create(Rectangle rect, int radius, RectangleCorners c)
        {
            return Create(rect.X, rect.Y, rect.Width, rect.Height, radius, c);
        }


        public static GraphicsPath Create(int x, int y, int width, int height, int radius)
        {
            return Create(x, y, width, height, radius, RectangleCorners.All);
        }

        public static GraphicsPath Create(Rectangle rect, int radius)
        {
            return Create(rect.X, rect.Y, rect.Width, rect.Height, radius);
        }


        public static GraphicsPath Create(int x, int y, int width, int height)
        {
            return Create(x, y, width, height, 5);
        }

        public static GraphicsPath Create(Rectangle rect)
        {
            return Create(rect.X, rect.Y, rect.Width, rect.Height);
        }
    }
}
