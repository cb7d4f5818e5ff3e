/*
 * Data class extending ElementModel that holds a fatherGuid, an all-signals flag, a collect mode,
 * a list of SignalCollectInfo entries, a string-to-string selection map and a variable guid.
 */
using SelviRa.Model.ExportModel;
using SelviRa.Model.InnerModel;
using System.Collections.Generic;

namespace SelviRa.FcControllerComponents.Models.ExportModel
{
    public class FcSignalCollectionModel : ElementModel
    {
        public string fatherGuid { get; set; }
        public bool IsAllSig { get; set; }

        public CollectMode colMode { get; set; }
        /// <summary>
        /// No property here has an initializer, so this list and the dictionary below stay null
        /// until assigned.
        /// </summary>
        public List<SignalCollectInfo> colSignals { get; set; }

        public Dictionary<string, string> selectedSigDict { get; set; }

        public string VariableGuid { get; set; }
    }
}
