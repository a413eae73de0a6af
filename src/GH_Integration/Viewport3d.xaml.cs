/*
 * Builds an interactive 3D view of one model for the exploration window. It shows bars coloured by
 * compression or tension, force arrows, and, for planar design domains, the inside and outside
 * region outlines. ForceGetPolyline approximates curves that aren't already polylines. It samples
 * densely, then drops the points whose removal shortens the polyline least, keeping a loss list
 * and its sorted mirror in step through RemoveAtId, InsertAtId and BinarySearchLargestLT. The
 * camera can be copied to the viewports in the window's dp_tab2 panels, and a double-click sends
 * this cluster's representative chromosome back to the window.
 */
using Libra.Core;
using Libra.FEM;
using Libra.IGA;
using Rhino.Collections;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Libra.GH_Integration
{
    /// <summary>
    /// Interaction logic for Viewport3d.xaml
    /// </summary>
    public partial class Viewport3d : UserControl
    {
       
        /// <summary>
        /// Cluster id this view stands for; the double-click handler matches it against each
        /// chromosome's clusterId.
        /// </summary>
        private int ID { get; set; }
        /// <summary>
        /// Owning window, used to look up sibling viewports and to receive the selected design.
        /// </summary>
        private DSEWindow W { get; set; }
        public Viewport3d(ModelWithDomain modelGeometry,int id, DSEWindow w, bool hasViewcube)
        {
            this.ID = id;
            this.W = w;
            InitializeComponent();
            create3DViewPort(modelGeometry, hasViewcube);
            
        }
        private void create3DViewPort( ModelWithDomain modelGeometry, bool hasViewcube)
        {
            HelixToolkit.Wpf.HelixViewport3D viewport = new HelixToolkit.Wpf.HelixViewport3D();
            
            viewport.ShowFrameRate = false;
            viewport.ViewCubeTopText = "T";
            viewport.ViewCubeBottomText = "B";
            // The cube faces carry compass letters, so the front face reads E and the right face
            // N.
            viewport.ViewCubeFrontText = "E";
            viewport.ViewCubeRightText = "N";
            viewport.ViewCubeLeftText = "S";
            viewport.ViewCubeBackText = "W";
            viewport.ViewCubeHeight = 40;
            viewport.ViewCubeWidth = 40;
            viewport.ShowViewCube = hasViewcube;

            HelixToolkit.Wpf.DefaultLights lights = new HelixToolkit.Wpf.DefaultLights();
            viewport.Children.Add(lights);
            viewport.IsInertiaEnabled = true;
            viewport.ZoomExtentsWhenLoaded = true;

            List<ModelVisual3D> lines = new List<ModelVisual3D>();
            // Each bar becomes its own two-point segment between its end nodes; compression bars
            // are blue and thicker (2.5) than tension bars, which are red (1.5).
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
                Point3d p0 = force.Anchor.Coord;
                // The arrow runs from the anchor along Direction scaled by Magnitude, so its drawn
                // length is Magnitude times the length of Direction.
                Point3d p1 = force.Anchor.Coord + (force.Direction * force.Magnitude);

                a.BeginEdit();
                a.Point1 = new Point3D(p0.X, p0.Y, p0.Z);
                a.Point2 = new Point3D(p1.X, p1.Y, p1.Z);
                a.Diameter = 0.1;
                a.Fill = new SolidColorBrush(Colors.Black);

                a.EndEdit();

                lines.Add(a);

            }

            // Design-domain outlines are drawn only for planar domains; inner regions are black
            // and outer ones dark grey.
            if (modelGeometry.IsDesignDomainPlanar)
            {
                Rhino.Geometry.Curve[] dd = modelGeometry.Designdomain.FlatRegionsIn;
                for (int i = 0; i < dd.Length; i++)
                {
                    // Null region entries are skipped rather than drawn.
                    if(dd[i] is null) { continue; }
                    HelixToolkit.Wpf.LinesVisual3D domain = new HelixToolkit.Wpf.LinesVisual3D();
                    domain.Color = System.Windows.Media.Colors.Black;
                    domain.Thickness = 0.5;

                    Polyline pllrg;
                    // When TryGetPolyline gives back no polyline, the curve is approximated with
                    // 50 points instead.
                    dd[i].TryGetPolyline(out pllrg);
                    if (pllrg is null)
                    {
                         pllrg = ForceGetPolyline(dd[i],50);
                    }
                    
                    // LinesVisual3D treats consecutive point pairs as separate segments, so each
                    // polyline edge adds both of its end points; a polyline of n points gives n-1
                    // segments.
                    for (int j = 0; j < pllrg.Count - 1; j++)
                    {
                        domain.Points.Add(new System.Windows.Media.Media3D.Point3D(pllrg[j].X, pllrg[j].Y, pllrg[j].Z));
                        domain.Points.Add(new System.Windows.Media.Media3D.Point3D(pllrg[j + 1].X, pllrg[j + 1].Y, pllrg[j + 1].Z));
                    }

                    lines.Add(domain);
                }

                Rhino.Geometry.Curve[] dd1 = modelGeometry.Designdomain.FlatRegionsOut;
                for (int i = 0; i < dd1.Length; i++)
                {
                    if (dd1[i] is null) { continue; }
                    HelixToolkit.Wpf.LinesVisual3D domain = new HelixToolkit.Wpf.LinesVisual3D();
                    domain.Color = System.Windows.Media.Colors.DarkGray;
                    domain.Thickness = 0.5;
                    dd1[i].TryGetPolyline(out Polyline pllrg);
                    if (pllrg is null)
                    {
                        pllrg = ForceGetPolyline(dd1[i], 50);
                    }

                    for (int j = 0; j < pllrg.Count - 1; j++)
                    {
                        domain.Points.Add(new System.Windows.Media.Media3D.Point3D(pllrg[j].X, pllrg[j].Y, pllrg[j].Z));
                        domain.Points.Add(new System.Windows.Media.Media3D.Point3D(pllrg[j + 1].X, pllrg[j + 1].Y, pllrg[j + 1].Z));
                    }

                    lines.Add(domain);
                }

            }
            // All visuals go in after the lights. The viewport itself then becomes this control's
            // content, which GetCamera, SetCamera and Enable rely on.
            for (int i = 0; i < lines.Count; i++)
            {
                viewport.Children.Add(lines[i]);
            }

            this.AddChild(viewport);
           

        }

        /// <summary>
        /// Tries every sample count from noOfPoints+1 to 4*noOfPoints; for 50 that means 51 to 200
        /// uniform samples. Each sample set is thinned back to noOfPoints by repeatedly removing
        /// the interior point whose removal loses the least length. The longest resulting polyline
        /// is returned.
        /// </summary>
        private Polyline ForceGetPolyline(Rhino.Geometry.Curve curve, int noOfPoints)
        {
            Interval dom = new Rhino.Geometry.Interval(0, 1);
            // Reparameterising to 0..1 changes the domain of the curve object passed in, and lets
            // the samples use x/(m-1) as parameters directly.
            curve.Domain = dom;
            int maxNoOfIterations = noOfPoints * 4 + 1;
            Polyline output = new Polyline();
            var finalList = new List<Point3d>();
            for (int iterCounter = noOfPoints + 1; iterCounter < maxNoOfIterations; iterCounter++)
            {
                int noOfTestPoints = iterCounter;
                // Takes m samples at parameters 0, 1/(m-1), ..., 1, so both curve ends are always
                // included.
                List<double> reArr = Enumerable.Range(0, noOfTestPoints).Select(x => (double)x / (noOfTestPoints - 1)).ToList();
                List<Point3d> testCrvPts = reArr.Select(p => curve.PointAt(p)).ToList();
                List<double> preNeighborLengths = new List<double>();
                List<double> NeighborLengthOk = new List<double>();
                double[] lengthDifference = new double[noOfTestPoints - 2];
                int[] idSeq = Enumerable.Range(0, noOfTestPoints - 2).ToArray();





                preNeighborLengths.Add(testCrvPts[0].DistanceTo(testCrvPts[1]));//distanceToNeigPoint

                for (int i = 1; i < noOfTestPoints - 1; i++)
                {
                    preNeighborLengths.Add(testCrvPts[i].DistanceTo(testCrvPts[i + 1]));
                    NeighborLengthOk.Add(testCrvPts[i - 1].DistanceTo(testCrvPts[i + 1]));

                    // The loss for interior point i is the two edges through it minus the chord
                    // that would replace them, which the triangle inequality keeps at zero or
                    // above. Entry k belongs to point k+1, so the two end points are never
                    // candidates.
                    lengthDifference[i - 1] = preNeighborLengths[i - 1] + preNeighborLengths[i] - NeighborLengthOk[i - 1];
                }

                var lengthDifferenceNotSorted = new double[noOfTestPoints - 2];
                lengthDifference.CopyTo(lengthDifferenceNotSorted, 0);
                var lSelements = lengthDifferenceNotSorted.ToList();

                // Sorting the values together with idSeq gives the ids in ascending loss order;
                // the unsorted copy keeps the loss for each point id.
                Array.Sort(lengthDifference, idSeq);
                var lDSelements = lengthDifference.ToList();

                var lDSIdelements = idSeq.ToList();


                var lDSIdIndexList = Enumerable.Range(0, noOfTestPoints - 2).ToList();
                // Builds the inverse permutation: lDSIdIndexList[id] is the position of that id in
                // the sorted list, which RemoveAtId reads to find an entry without searching.
                for (int i = 0; i < noOfTestPoints - 2; i++)
                {
                    lDSIdIndexList[lDSIdelements[i]] = i;
                }





                // Each pass removes exactly one point, so the loop runs m - noOfPoints times.
                while (noOfPoints < testCrvPts.Count)
                {
                    RemoveMinDiffernceSegment(testCrvPts, preNeighborLengths, NeighborLengthOk, lSelements, lDSelements, lDSIdelements, lDSIdIndexList);
                }

                Polyline tmp = new Polyline(testCrvPts);
                // Points on a curve give a polyline no longer than the curve, so the longest
                // candidate is kept; with a strict comparison, ties keep the earlier, smaller
                // sample count.
                if (tmp.Length > output.Length)
                {
                    output = tmp;
                    finalList = testCrvPts;
                }
            }
            return output;
        }

        /// <summary>
        /// Removes the point with the smallest loss and repairs every list around it. Loss id i
        /// refers to point i+1, so that point goes, edge i is recomputed to reach the new
        /// neighbour, and chord i is dropped. The losses of the neighbouring points on each side,
        /// where they exist, are removed and reinserted with new values so the sorted order stays
        /// correct.
        /// </summary>
        private void RemoveMinDiffernceSegment(List<Point3d> crvPoints, List<double> FirstNeighborLengths, List<double> SecondNeighborLengths, List<double> LegnthDifernces, List<double> LegnthDiferncesSorted, List<int> LegnthDiferncesSortedIds, List<int> LegnthDiferncesId_PosIn_LegnthDiferncesSortedIds)
        {
            int i = LegnthDiferncesSortedIds.First();


            // These removals come before the neighbour updates, so indices i, i+1 and i+2 already
            // refer to the thinned point list.
            crvPoints.RemoveAt(i + 1);
            FirstNeighborLengths.RemoveAt(i + 1);
            FirstNeighborLengths[i] = crvPoints[i].DistanceTo(crvPoints[i + 1]);


            SecondNeighborLengths.RemoveAt(i);
            RemoveAtId(i, LegnthDifernces, LegnthDiferncesSorted, LegnthDiferncesSortedIds, LegnthDiferncesId_PosIn_LegnthDiferncesSortedIds);
            // After the removal, id i is the point that followed the removed one; it has a loss
            // only if it isn't the last point.
            if (i < SecondNeighborLengths.Count)
            {
                SecondNeighborLengths[i] = crvPoints[i].DistanceTo(crvPoints[i + 2]);
                RemoveAtId(i, LegnthDifernces, LegnthDiferncesSorted, LegnthDiferncesSortedIds, LegnthDiferncesId_PosIn_LegnthDiferncesSortedIds);
                var lDEntry = FirstNeighborLengths[i] + FirstNeighborLengths[i + 1] - SecondNeighborLengths[i];
                InsertAtId(lDEntry, i, LegnthDifernces, LegnthDiferncesSorted, LegnthDiferncesSortedIds, LegnthDiferncesId_PosIn_LegnthDiferncesSortedIds);
            }
            // For i = 0 the removed point followed the first point, which has no loss entry, so
            // nothing before it needs updating.
            if (i > 0)
            {
                SecondNeighborLengths[i - 1] = crvPoints[i - 1].DistanceTo(crvPoints[i + 1]);
                RemoveAtId(i - 1, LegnthDifernces, LegnthDiferncesSorted, LegnthDiferncesSortedIds, LegnthDiferncesId_PosIn_LegnthDiferncesSortedIds);
                var lDEntry = FirstNeighborLengths[i - 1] + FirstNeighborLengths[i] - SecondNeighborLengths[i - 1];
                InsertAtId(lDEntry, i - 1, LegnthDifernces, LegnthDiferncesSorted, LegnthDiferncesSortedIds, LegnthDiferncesId_PosIn_LegnthDiferncesSortedIds);

            }

        }
        
        /// <summary>
        /// Inserts newElement as entry id in the unsorted list and at its ordered place in the
        /// sorted pair, shifting all ids at or above id up by one. The invariants kept are that
        /// ordNums is ascending, that nums[k] == ordNums[pos[k]] and that ordNumsIds[pos[k]] == k.
        /// Ids outside 0..nums.Count are ignored.
        /// </summary>
        private void InsertAtId(double newElement, int id, List<double> nums, List<double> ordNums, List<int> ordNumsIds, List<int> pos_numsID_In_ordNumsIds)
        {
            if (id < 0 || id > nums.Count) { return; }

            // The new value goes before any equal ones: for ordNums [1, 3, 3, 5] and value 3,
            // BinarySearchLargestLT gives 0 and rindex is 1.
            int rindex = BinarySearchLargestLT(ordNums, newElement) + 1;

            // This runs before the insert, while pos still lists the old ids, so every old id at
            // or above id is renumbered.
            for (int i = id; i < pos_numsID_In_ordNumsIds.Count; i++)
            {
                ordNumsIds[pos_numsID_In_ordNumsIds[i]] += 1;
            }

            nums.Insert(id, newElement);
            ordNums.Insert(rindex, newElement);
            ordNumsIds.Insert(rindex, id);
            pos_numsID_In_ordNumsIds.Insert(id, rindex);

            // Entries from rindex on have moved one place right, so their positions are refreshed;
            // earlier ones are unchanged.
            for (int i = rindex; i < ordNumsIds.Count; i++)
            {
                pos_numsID_In_ordNumsIds[ordNumsIds[i]] = i;
            }
        }
        /// <summary>
        /// Reverse of InsertAtId: drops id from all four lists, renumbers the ids above it down by
        /// one and refreshes the positions that shifted left. Ids outside the current range are
        /// ignored.
        /// </summary>
        private void RemoveAtId(int id, List<double> nums, List<double> ordNums, List<int> ordNumsIds, List<int> pos_numsID_In_ordNumsIds)
        {
            if (id < 0 || id > nums.Count - 1) { return; }

            // The sorted position has to be read before pos loses this entry.
            int rindex = pos_numsID_In_ordNumsIds[id];

            for (int i = id + 1; i < pos_numsID_In_ordNumsIds.Count; i++)
            {
                ordNumsIds[pos_numsID_In_ordNumsIds[i]] -= 1;
            }
            nums.RemoveAt(id);
            pos_numsID_In_ordNumsIds.RemoveAt(id);
            ordNums.RemoveAt(rindex);
            ordNumsIds.RemoveAt(rindex);


            for (int i = rindex; i < ordNumsIds.Count; i++)
            {
                pos_numsID_In_ordNumsIds[ordNumsIds[i]] = i;
            }

        }

        /// <summary>
        /// Returns the index of the last element strictly less than val in an ascending list, or -1
        /// when the list is empty or no element is smaller.
        /// </summary>
        private static int BinarySearchLargestLT(List<double> arr, double val)
        {
            int begin = 0, end = arr.Count - 1, res = -1;
       
            while (begin <= end)
            {
                int mid = (begin + end) / 2;
                if (arr[mid] >= val)
                {
                    end = mid - 1;
                }
                else if (arr[mid] < val)
                {
                    begin = mid + 1;
                    res = mid;
                }
            }
            return res;
        }


        /// <summary>
        /// Content is the HelixViewport3D set up by create3DViewPort, so this replaces that
        /// viewport's camera.
        /// </summary>
        public void SetCamera(System.Windows.Media.Media3D.ProjectionCamera cam)
        {            (this.Content as HelixToolkit.Wpf.HelixViewport3D).Camera = cam;

            
        }
        public System.Windows.Media.Media3D.ProjectionCamera GetCamera()
        {
            return (this.Content as HelixToolkit.Wpf.HelixViewport3D).Camera;
        }
        public void Enable()
        {
            ((HelixToolkit.Wpf.HelixViewport3D)this.Content).IsEnabled = true;
            
        }
        /// <summary>
        /// Gives the viewports in panels dp_tab2_0 to dp_tab2_11 this view's camera, reading each
        /// panel's second child as a Viewport3d. Any exception, such as a missing panel or a child
        /// of another type, ends the loop silently and leaves the later panels unchanged.
        /// </summary>
        public void MatchCamera()
        {
            try
            {
                for (int i = 0; i < 12; i++)
                {
                    string name = "dp_tab2_" + i.ToString();
                    var dp2 = (DockPanel)W.GetControls()[name];
                    var viewport = (Viewport3d)dp2.Children[1];
                    viewport.SetCamera(this.GetCamera());
                }
            }
            catch { }
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            // Only the first chromosome that is both a representative and in this view's cluster
            // is sent; if there is none, the click changes nothing.
            var pops = W.GetPopulation();
            foreach( var chr  in pops.chromosomes)
            {
                if (chr.isRepresentative && chr.clusterId == this.ID)
                {
                    W.SetInstance(chr);
                    break;
                }
            }
        }

    }
}
