/*
 * Holds a start-collection element's settings in a serializable form. The view model fills it on
 * export, and code generation reads the same fields back by their exact property names to build
 * the script calls.
 */
using SelviRa.Model.ExportModel;
using SelviRa.Model.InnerModel;
using System;
using System.Collections.Generic;

namespace SelviRa.FcControllerComponents.Models.ExportModel
{
    public class FcStartCollectionModel : ElementModel
    {

        public List<MsgCollectInfo> colMsgs { get; set; }
        public List<SignalCollectInfo> colSignals { get; set; }

        public CollectMode colMode { get; set; }

        public string fatherGuid { get; set; }

        public CollectTimeMode ColTimeMode { get; set; }
        public TimeSpan CatchTimeSpan { get; set; }


        public int EndColMsgId { get; set; }


        public int EndColSignalPos { get; set; }

        public int EndColSignalLen { get; set; }
        public int EndColSignalValue { get; set; }
    }
}
