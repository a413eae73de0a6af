/*
 * Adds uniform scaling of a model's diagrams about their own centroids. ScaleDiagram averages the
 * coordinates of the chosen diagram's nodes, lifting topo-diagram 2D positions to Z = 0. It then
 * hands the same factor on all three axes, plus that centroid, to the model's own ScaleDiagram
 * overload. Each call is bracketed by FlagOperationStart and FlagOperationEnd on the model's
 * recorder, and ScaleDiagrams wraps three such calls inside one more bracket.
 */
using Libra.GH_Integration;
using System;
using System.Linq;


namespace Libra.Core
{
    static internal class Model_ExtendedOperations
    {
        public static void ScaleDiagram(this Model model,DiagramType diagramType, double scale_factor)
        {
            ExceptionRoutines.CheckForNullArg(model,
                               scale_factor);

            model.Recorder.FlagOperationStart("ScaleDiagram", diagramType,
                                              scale_factor);

            // Centroid example: form nodes at (0,0,0) and (2,0,0) sum to (2,0,0), and dividing by
            // 2 gives (1,0,0). A diagramType matching none of the three branches leaves c as
            // constructed here.
            Coord3D c = new Coord3D();

            if (diagramType==DiagramType.FormDiagram)
            {
                foreach (RealNumericNode node in model.NodesInFormDiagram)
                    c += node.Coord.ToCoord3D();

                c /= model.NodesInFormDiagram.Count();
            }
            else if (diagramType==DiagramType.TopoDiagram)
            {
                Coord2D c2 = new Coord2D();

                foreach (NumericNode node in model.NodesInTopoDiagram)
                    c2 += node.GraphCoord;

                c2 /= model.NodesInTopoDiagram.Count();

                c = new Coord3D(c2.X, c2.Y, 0);
            }
            else if (diagramType==DiagramType.ForceDiagram)
            {
                foreach (AlphabeticNode node in model.NodesInForceDiagram)
                    c += node.Coord.ToCoord3D();

                c /= model.NodesInForceDiagram.Count();
            }

            model.ScaleDiagram(diagramType, new Coord3D(scale_factor, scale_factor, scale_factor), c);

            model.Recorder.FlagOperationEnd();

        }

        public static void ScaleDiagrams(this Model model, double scale_factor_form_diagram, double scale_factor_topo_diagram, double scale_factor_force_diagram)
        {
            ExceptionRoutines.CheckForNullArg(model, scale_factor_form_diagram, scale_factor_topo_diagram,scale_factor_force_diagram);

            model.Recorder.FlagOperationStart("ScaleDiagram", scale_factor_form_diagram, scale_factor_topo_diagram, scale_factor_force_diagram);

            model.ScaleDiagram(DiagramType.FormDiagram, scale_factor_form_diagram);
            model.ScaleDiagram(DiagramType.TopoDiagram, scale_factor_topo_diagram);
            model.ScaleDiagram(DiagramType.ForceDiagram, scale_factor_force_diagram);

            model.Recorder.FlagOperationEnd();
        }



    }
}
