/*
 * Writes a model's tabular performance data to a CSV file when an export toggle is on. When
 * placed, it wires a boolean toggle set to false into the export input if nothing feeds it. Each
 * solve then reads the toggle, the model, a folder and a file name, and writes one line per table
 * row. It has no outputs and is hidden from the toolbar.
 */
using System;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Libra.Core;
using Libra.Properties;

namespace Libra.GH_Integration
{
    public class ModelMetricsTabular : BaseComponent
    {
        public ModelMetricsTabular() : base("Model Metrics (tabular)", "ModelMetricsCsv", "Extract infor regarding how the model performs", ComponentCategory.Model,
            Resources.icon_question)
        {
        }

      
        public override void AddedToDocument(GH_Document document)
        {
            // The toggle is added only when the input is unwired, and it starts false, so placing
            // the component never starts an export by itself. It sits 170 units left and 11 up
            // from the grip.
            if (Params.Input[0].SourceCount == 0)
            {
                Attributes.ExpireLayout(); Attributes.PerformLayout();
                var slider = new GH_BooleanToggle();
                document.AddObject(slider, false);

                this.Params.Input[0].AddSource(slider);
                slider.Value = false;
                slider.Attributes.Pivot = new System.Drawing.PointF(Params.Input[0].Attributes.Pivot.X - 170, Params.Input[0].Attributes.Pivot.Y - 11);
            }
 
            base.AddedToDocument(document);

        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("Export?", "export", "Export the model performance as .csv", GH_ParamAccess.item);
            pManager.AddGenericParameter("Model", "M", "The current model", GH_ParamAccess.item);
            pManager.AddTextParameter("File path", "file path", "File path of the exported tabular information", GH_ParamAccess.item);
            pManager.AddTextParameter("File name", "file name", "File name of the exported tabular information", GH_ParamAccess.item);

            pManager[0].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[1].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[2].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[3].WireDisplay = GH_ParamWireDisplay.faint;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            bool exp = false;
            DA.GetData(0, ref exp);

            if (!GH_Converter.TryGetItem(DA, 1, out ModelWithDomain model))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The model input is not valid.");
                return;
            }

            string path = string.Empty;
            DA.GetData(2, ref path);
            string name = string.Empty;
            DA.GetData(3, ref name);

            // The table is fetched on every solve, even with export off; a null result skips
            // writing.
            var tab = model.GetTabularPerformance();
            if (exp && tab != null)
            {
                // The folder and name are joined with a forward slash and ".csv" is appended; for
                // example, folder "exports" and name "run1" give "exports/run1.csv". A missing
                // folder is created, and CreateText replaces any existing file.
                var file = new FileInfo(path + "/" + name + ".csv");
                if (!file.Directory.Exists) file.Directory.Create();
                var wr = file.CreateText();
                for (int i = 0; i < tab.Count; i++)
                {
                    var line = tab[i];
                    // Every row but the last gets a line break, so the file ends without a
                    // trailing newline.
                    if (i < tab.Count() - 1)
                        wr.WriteLine(line);
                    else
                        wr.Write(line);
                }
                wr.Flush();
                wr.Close();
            }
            
           
        }

        public override GH_Exposure Exposure => GH_Exposure.hidden;
        public override Guid ComponentGuid => new("16842095-32c0-48de-89cf-173fb1ec9a4d");
    }
}
