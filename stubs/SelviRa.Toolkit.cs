// Stand-in for the SelviRa designer's toolkit (SelviRa.Toolkit), part of the host program that loads
// this plug-in and is not fetched: the base classes of the blocks, with only the members that the
// plug-in and its example call.
using Prism.Mvvm;
using SelviRa.Core.Helpers;
using SelviRa.Interfaces;
using SelviRa.Model.ExportModel;
using SelviRa.Model.InnerModel.TreeNode;
using System.Collections.Generic;
using System.Windows.Controls;

namespace SelviRa.Toolkit.ViewMdoels
{
    /// <summary>A block on a design: its templates, its place among the other blocks, and what it exports.</summary>
    public class InvokableBase : BindableBase
    {
        public string Guid { get; set; } = System.Guid.NewGuid().ToString("N");

        public string DisplayName { get; set; }

        /// <summary>The Guid of the controller that the block is placed under.</summary>
        public string RelevanceControllerGuid { get; set; }

        public LogicDesignViewModel LogicDesign { get; set; }

        /// <summary>The links from this block to the blocks that follow it.</summary>
        public List<TargetLink> TargetGuidList { get; } = new List<TargetLink>();

        public ControlTemplate ViewTemplate { get; set; }

        public ControlTemplate SettingTemplate { get; set; }

        public ControlTemplate ComplexSettingTemplate { get; set; }

        public ComponentViewStyle ComponentStyle { get; set; }

        public bool IsResize { get; set; } = true;

        public bool IsDoubleClickOpen { get; set; } = true;

        public double Width { get; set; }

        public double Height { get; set; }

        public virtual object GetAttribute(string AttributeName)
        {
            return null;
        }

        public virtual ElementModel ExportProperties(ElementModel dataModel = null)
        {
            var model = dataModel ?? new ElementModel();
            model.Guid = Guid;
            return model;
        }

        public virtual List<ICodeResourceService> GetCodeResourceServices(ElementModel DataModel)
        {
            return new List<ICodeResourceService>();
        }

        public virtual List<ComboBoxItemTreeNode> GetVariablesInternes()
        {
            return new List<ComboBoxItemTreeNode>();
        }
    }

    /// <summary>A controller block; the blocks placed under it name it by RelevanceControllerGuid.</summary>
    public class ControllerBase : InvokableBase
    {
    }

    public class TargetLink
    {
        public string TargetGuid { get; set; }

        /// <summary>The block that the link starts from.</summary>
        public InvokableBase DesignItem { get; set; }
    }

    public class LogicDesignViewModel
    {
        public List<InvokableBase> TotalInvItems { get; } = new List<InvokableBase>();
    }
}
