/*
 * Export shape of a message-collection block: a parent guid, an all-messages flag, the collect
 * mode, the chosen messages as a list and a string map, and a variable guid, on top of
 * ElementModel's fields.
 */
using SelviRa.Model.ExportModel;
using SelviRa.Model.InnerModel;
using System.Collections.Generic;

namespace SelviRa.FcControllerComponents.Models.ExportModel
{
    public class FcMsgCollectionModel : ElementModel
    {
        public string fatherGuid { get; set; }
        public bool IsAllMsg { get; set; }

        public CollectMode colMode { get; set; }
        public List<MsgCollectInfo> colMsgs { get; set; }

        public Dictionary<string, string> selectedMsgDict { get; set; }

        public string VariableGuid { get; set; }
    }
}
