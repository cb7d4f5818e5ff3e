/*
 * Data class extending ElementModel with two settable integer ports and an IP string; it has no
 * logic.
 */
using SelviRa.Model.ExportModel;

namespace SelviRa.FcControllerComponents.Models.ExportModel
{
    public class FcControllerModel : ElementModel
    {
        public int Port { get; set; }
        public int FcPort { get; set; }
        public string IP { get; set; }
    }
}
