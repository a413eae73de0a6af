/*
 * Shows a small, non-interactive 3D preview of one chromosome's phenotype model. It draws the bars
 * coloured by compression or tension and the force arrows, without the design domain.
 * Double-clicking the preview hands that chromosome to the owning window through SetInstance.
 */
using Libra.Core;
using Libra.FEM;
using Libra.IGA;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Libra.GH_Integration
{
    /// <summary>
    /// Interaction logic for Viewport3dBasic.xaml
    /// </summary>
    public partial class ViewportBasic : UserControl
    {
        private HelixToolkit.Wpf.HelixViewport3D myViewport;

        private Rect3D bounds { get; set; }

        /// <summary>
        /// The design this preview shows and passes back on double-click.
        /// </summary>
        private Chromosome thisDesign;
        private DSEWindow Owner;


        public ViewportBasic(Chromosome chromo, DSEWindow owner)
        {
            InitializeComponent();
            this.Owner = owner;
            thisDesign = chromo;
            this.ToolTip = "double click to display in main viewport";

            myViewport = new HelixToolkit.Wpf.HelixViewport3D();
            myViewport.ZoomExtentsWhenLoaded = true;
            myViewport.ShowViewCube = false;
            
            
            HelixToolkit.Wpf.DefaultLights lights = new HelixToolkit.Wpf.DefaultLights();
            myViewport.Children.Add(lights);

            // Bars and forces are drawn as in Viewport3d, but the arrows here are thicker
            // (diameter 0.25 against 0.1).
            ModelWithDomain modelGeometry = thisDesign.phenoModel;
            List<ModelVisual3D> lines = new List<ModelVisual3D>();
            foreach (Bar b in modelGeometry.Bars)
            {
                HelixToolkit.Wpf.LinesVisual3D l = new HelixToolkit.Wpf.LinesVisual3D();

                l.Points.Add(new Point3D(b.Form_a.Coord.X, b.Form_a.Coord.Y, b.Form_a.Coord.Z));
                l.Points.Add(new Point3D(b.Form_b.Coord.X, b.Form_b.Coord.Y, b.Form_b.Coord.Z));

                if (b.isInCompression) { l.Color = System.Windows.Media.Colors.Blue; l.Thickness = 2.5; }
                else { l.Color = System.Windows.Media.Colors.Red; l.Thickness = 1.5; }

                lines.Add(l);
            }

            foreach (Force force in modelGeometry.Forces)
            {
                HelixToolkit.Wpf.ArrowVisual3D a = new HelixToolkit.Wpf.ArrowVisual3D();
                Rhino.Geometry.Point3d p0 = force.Anchor.Coord;
                Rhino.Geometry.Point3d p1 = force.Anchor.Coord + (force.Direction * force.Magnitude);

                a.BeginEdit();
                a.Point1 = new Point3D(p0.X, p0.Y, p0.Z);
                a.Point2 = new Point3D(p1.X, p1.Y, p1.Z);
                a.Diameter = 0.25;
                a.Fill = new SolidColorBrush(Colors.Black);

                a.EndEdit();

                lines.Add(a);

            }

            for (int i = 0; i < lines.Count; i++)
            {
                myViewport.Children.Add(lines[i]);
            }

            // A disabled viewport takes no camera input, so the preview stays at its
            // zoom-to-extents view.
            myViewport.IsEnabled = false;
            this.AddChild(myViewport);
           
          
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            // Passes the stored chromosome itself, not just its model, so the window receives the
            // whole design.
            this.Owner.SetInstance(this.thisDesign);

        }
    }
}
