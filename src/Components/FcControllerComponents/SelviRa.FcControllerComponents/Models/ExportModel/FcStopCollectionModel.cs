/*
 * Data class extending ElementModel that adds only a settable fatherGuid string.
 */
using SelviRa.Model.ExportModel;

namespace SelviRa.FcControllerComponents.Models.ExportModel
{
    public class FcStopCollectionModel : ElementModel
    {

        public string fatherGuid { get; set; }
    }
}
