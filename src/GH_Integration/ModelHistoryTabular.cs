using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Libra.Core;
using System;
using System.IO;


namespace Libra.GH_Integration
{
    /// <summary>
    /// A Grasshopper component to extract the transformative history of a model in tabular (.csv) form,
    /// that can later be exported
    /// </summary>
    public class ModelHistoryTabular : BaseComponent
    {

        /// <summary>
        /// Constructs a new instance of the ModelHistoryTabular class.
        /// </summary>
        public ModelHistoryTabular() : base("Model History (tabular)", "ModelHistoryCsv", "Extract transformation history", ComponentCategory.Model, Properties.Resources.icon_question)
        {
        }

        /// <summary>
        /// Route the input(s) with default values
        /// </summary>
        /// <param name="document"></param>
        public override void AddedToDocument(GH_Document document)
        {
            // Only when nothing feeds the export input is a toggle created. This means reopening a
            // document that already has a wired toggle does not add a second one.
            if (Params.Input[0].SourceCount == 0) // export
            {
                // The layout is recomputed first so that the input pivot read below reflects the
                // component's current position.
                this.Attributes.ExpireLayout();
                this.Attributes.PerformLayout();

                var Export_bool = new GH_BooleanToggle();

                // The toggle must be in the document before it can be wired as a source.
                document.AddObject(Export_bool, false);

                Params.Input[0].AddSource(Export_bool);

                // The toggle starts false, so placing the component never writes a file by itself.
                Export_bool.Value = false;

                var inputAttribute = Params.Input[0].Attributes.Pivot;
                // The offset places the toggle 170 units left of the input grip and 11 units up,
                // roughly centring it on that grip.
                Export_bool.Attributes.Pivot = new System.Drawing.PointF(inputAttribute.X - 170, inputAttribute.Y - 11);

            }

            // The same auto-wiring is done for the "Numerical rules" input, which starts false so
            // rules are written verbally.
            if (Params.Input[4].SourceCount == 0) // numerical values
            {
                this.Attributes.ExpireLayout();
                this.Attributes.PerformLayout();

                var NumberValues_bool = new GH_BooleanToggle();

                document.AddObject(NumberValues_bool, false);

                Params.Input[4].AddSource(NumberValues_bool);

                NumberValues_bool.Value = false;

                var inputAttribute = Params.Input[4].Attributes.Pivot;
                NumberValues_bool.Attributes.Pivot = new System.Drawing.PointF(inputAttribute.X - 170, inputAttribute.Y - 11);

            }

            // Then call the base class AddedToDocument method
            base.AddedToDocument(document);
        }

        /// <summary>
        /// Registers the input parameters for this component.
        /// </summary>
        /// <param name="pManager">The input parameter manager.</param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Add input options to the component with its description: Data Type, Access Type, Name, Nickname, Description; except for necessary items.
            pManager.AddBooleanParameter("Export?", "export", "Export the model history as .csv", GH_ParamAccess.item);
            // Index 1 must stay the model because SolveInstance reads it by position.
            pManager.AddGenericParameter("Model", "M", "The current model", GH_ParamAccess.item);
            pManager.AddTextParameter("File path", "file path", "File path of the exported tabular information", GH_ParamAccess.item);
            pManager.AddTextParameter("File name", "file name", "File name of the exported tabular information", GH_ParamAccess.item);
            // This is the only optional input. The path and name have no defaults, so export needs
            // both to be wired.
            pManager.AddBooleanParameter("Numerical rules", "numbers", "Express the rules as numbers. If 'true', the rules are expressed as numbers. If 'false' they are expressed verbally", GH_ParamAccess.item);

            pManager[4].Optional = true;


            pManager[0].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[1].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[2].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[3].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[4].WireDisplay = GH_ParamWireDisplay.faint;
        }

        /// <summary>
        /// Registers the output parameters for this component.
        /// </summary>
        /// <param name="pManager">The output parameter manager.</param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
        }

        /// <summary>
        /// Contains the actual algorithm which will be applied to the input values
        /// </summary>
        /// <param name="DA">The data access object.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {

            // Collect data and check for possible errors -------------------------------------------------------------

            bool export = false;
            // If the input is empty, export keeps its false default and no file is written.
            DA.GetData(0, ref export);

            if (!GH_Converter.TryGetItem(DA, 1, out ModelWithDomain model))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The model input is not valid.");
                return;
            }

            string filePath = string.Empty;
            DA.GetData(2, ref filePath);

            string fileName = string.Empty;
            DA.GetData(3, ref fileName);

            bool numbers = false;
            DA.GetData(4, ref numbers);


            // Do the complex calculations here -----------------------------------------------------------------------

            var history = model.GetTabularHistory(numbers);

            // A null history writes nothing, even when export is true.
            if (export && history is not null)
            {
                // The file path is built as path + "/" + name + ".csv". For example, "C:/out" and
                // "run1" give "C:/out/run1.csv".
                var file = new FileInfo(filePath + "/" + fileName + ".csv");

                // Missing folders are created, so a new directory path does not need to exist
                // beforehand.
                if (!file.Directory.Exists)
                {
                    file.Directory.Create();
                }

                // CreateText overwrites any existing file of the same name.
                var stream = file.CreateText();
                for (int i = 0; i < history.Count; i++)
                {
                    var line = history[i];

                    // Every row except the last ends with a newline, so the file has no trailing
                    // empty line.
                    if (i < history.Count - 1)
                    {
                        stream.WriteLine(line);
                    }
                    else
                    {
                        stream.Write(line);
                    }
                }
                stream.Flush();
                stream.Close();
            }
        }

        /// <summary>
        /// Gets the exposure level of the component.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("810ab9af-72b8-4ee3-ace8-0608a023ac7c");
    }
}
