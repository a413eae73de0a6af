/*
 * Holds state shared across steps: a population count plus a number tree and a GUID tree, each
 * replaced by a new structure built from its setter's argument.
 */
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Libra.IGA
{
    public class Data
    {
        public Data()
        {
        }

        public int PopCount { get; set; }

        /// <summary>
        /// Both trees stay null until their setter runs.
        /// </summary>
        public GH_Structure<GH_Number> historicData;
        public GH_Structure<GH_Guid> genoGuids;

        public void SetHistoricData(GH_Structure<GH_Number> incoming)
        {
            historicData = new GH_Structure<GH_Number>(incoming, false);
        }

        public void SetGenoGuids(GH_Structure<GH_Guid> incoming)
        {
            genoGuids = new GH_Structure<GH_Guid>(incoming, false);
        }
    }
}
