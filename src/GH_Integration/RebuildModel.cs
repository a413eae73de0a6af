using Grasshopper.Kernel;
using Libra.Core;
using Rhino.Geometry;
using System;
using System.IO;
using System.Linq;


namespace Libra.GH_Integration
{
    /// <summary>
    /// A Grasshopper component to rebuild a model from a .csv file
    /// </summary>
    public class RebuildModel : BaseComponent
    {
        /// <summary>
        /// Constructs a new instance of the RebuildModel class.
        /// </summary>
        public RebuildModel() : base("Rebuild Model", "RebuildModel", "Rebuilds a model from a .csv file", ComponentCategory.Model, Properties.Resources.icon_question)
        {
        }

        /// <summary>
        /// Registers the input parameters for this component.
        /// </summary>
        /// <param name="pManager">The input parameter manager.</param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Add input options to the component with its description: Data Type, Access Type, Name, Nickname, Description; except for necessary items.
            pManager.AddTextParameter("File path", "file path", "File path of the .csv file with all the transformative information", GH_ParamAccess.item);
            // The path and name are joined with "/" and ".csv" is appended, matching the export
            // layout of the tabular history component.
            pManager.AddTextParameter("File name", "file name", "File name of the .csv file with all the transformative information", GH_ParamAccess.item);

            pManager[0].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[1].WireDisplay = GH_ParamWireDisplay.faint;
        }

        /// <summary>
        /// Registers the output parameters for this component.
        /// </summary>
        /// <param name="pManager">The output parameter manager.</param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Add output options for the component: Data Type, Access Type, Name, Nickname, Description.
            pManager.AddGenericParameter("Model object", "M", "The model", GH_ParamAccess.item);
        }

        /// <summary>
        /// Contains the actual algorithm which will be applied to the input values
        /// </summary>
        /// <param name="DA">The data access object.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Collect data and check for possible errors -------------------------------------------------------------

            ModelWithDomain model = new ModelWithDomain();

            // An unwired input leaves the string empty, which yields a path of "/.csv".
            string filePath = string.Empty;
            DA.GetData(0, ref filePath);

            string fileName = string.Empty;
            DA.GetData(1, ref fileName);


            // Do the complex calculations here -----------------------------------------------------------------------

            var file = @filePath + "/" + fileName + ".csv";

            // Each line of the file is one step of the history and is replayed in file order.
            var history = File.ReadAllLines(file);

            int length = history.Length;
            for (int i = 0; i < length; i++)
            {

                var line = history[i];
                // Fields are separated by ';'. Each line must hold at least 49 fields, because
                // indices up to 48 are read below.
                var parameters = line.Split(';');

                // Fields 16 to 45 are ten points, three coordinates each. For example, point 0
                // uses fields 16, 17 and 18, and point 9 uses 43, 44 and 45. Fields 0 to 15 are
                // not read here.
                var points = new Coord3D[10]
                {
                    new Coord3D(Convert.ToDouble(parameters[16]), Convert.ToDouble(parameters[17]), Convert.ToDouble(parameters[18])),
                    new Coord3D(Convert.ToDouble(parameters[19]), Convert.ToDouble(parameters[20]), Convert.ToDouble(parameters[21])),
                    new Coord3D(Convert.ToDouble(parameters[22]), Convert.ToDouble(parameters[23]), Convert.ToDouble(parameters[24])),
                    new Coord3D(Convert.ToDouble(parameters[25]), Convert.ToDouble(parameters[26]), Convert.ToDouble(parameters[27])),

                    new Coord3D(Convert.ToDouble(parameters[28]), Convert.ToDouble(parameters[29]), Convert.ToDouble(parameters[30])),
                    new Coord3D(Convert.ToDouble(parameters[31]), Convert.ToDouble(parameters[32]), Convert.ToDouble(parameters[33])),
                    new Coord3D(Convert.ToDouble(parameters[34]), Convert.ToDouble(parameters[35]), Convert.ToDouble(parameters[36])),
                    new Coord3D(Convert.ToDouble(parameters[37]), Convert.ToDouble(parameters[38]), Convert.ToDouble(parameters[39])),

                    new Coord3D(Convert.ToDouble(parameters[40]), Convert.ToDouble(parameters[41]), Convert.ToDouble(parameters[42])),
                    new Coord3D(Convert.ToDouble(parameters[43]), Convert.ToDouble(parameters[44]), Convert.ToDouble(parameters[45]))
                };
                // No force set is restored from the file; UpdateModel receives null for each step.
                ForceSet forces = null;

                // Fields 46 to 48 hold the domain representative point as X, Y and Z.
                Point3d domainRep = new Point3d(Convert.ToDouble(parameters[46]), Convert.ToDouble(parameters[47]), Convert.ToDouble(parameters[48]));

                // The steps are applied one after another to the same model, so row order matters.
                model.UpdateModel(points, forces, domainRep);
            }

            // Set the output parameters -------------------------------------------------------------------------------

            DA.SetData(0, model);
            // The painter is reset before drawing so that only the rebuilt model is displayed.
            painter.Init();
            painter.BuildModel(model);
        }

        /// <summary>
        /// Gets the exposure level of the component.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("885aa21e-9d16-4150-a493-88880ceec4f5");
    }
}
