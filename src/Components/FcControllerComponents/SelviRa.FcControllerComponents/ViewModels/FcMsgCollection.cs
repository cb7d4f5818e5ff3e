/*
 * Provides a design-time component that collects FC messages from a controller and turns the
 * chosen messages into a generated Python block. FcMsgCollection reads the controller's settings
 * from the design item whose Guid is RelevanceControllerGuid. It finds its upstream
 * FcStartCollection by searching every design item's target list for its own Guid. Reading
 * MsgCollectInfoViewModels does that lookup and resynchronizes the selection, which is why
 * ExportProperties reads it before taking a snapshot. GetCodeResourceServices works only from the
 * exported ElementModel, and MsgCollectInfoSelectViewModel wraps one MsgCollectInfo with a
 * Selected flag for the settings view.
 */
using SelviRa.Toolkit.ViewMdoels;
using Prism.Commands;
using System.Collections.Generic;
using Prism.Mvvm;
using System.Collections.ObjectModel;
using SelviRa.Model.InnerModel;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SelviRa.Model.Enums;
using SelviRa.Model.InnerModel.TreeNode;
using Newtonsoft.Json;
using SelviRa.Model.Attributes;
using SelviRa.Core.Helpers;
using SelviRa.Core.Services;
using SelviRa.Interfaces;
using SelviRa.Model.ExportModel;
using SelviRa.FcControllerComponents.Models.ExportModel;

namespace SelviRa.FcControllerComponents.ViewModels
{
    /// <summary>
    /// Component that outputs the collected FC messages as one external variable, with a
    /// non-resizable single view.
    /// </summary>
    class FcMsgCollection : InvokableBase
    {
        private const string TemplateUri = "pack://application:,,,/SelviRa.FcControllerComponents;component/Resource/Styles/FcControllerComponentsStyles.xaml";
        /// <summary>
        /// Shared by all instances, so the style dictionary is loaded from the pack URI once per
        /// type rather than once per component.
        /// </summary>
        private static ResourceDictionary templateDic;

        static FcMsgCollection()
        {
            templateDic = new ResourceDictionary()
            {
                Source = new Uri(TemplateUri),
            };
        }

        public FcMsgCollection()
        {
            // Both templates are looked up by key, and the as cast yields null if a key is missing
            // or is not a ControlTemplate.
            ViewTemplate = templateDic["FcMsgCollectionViewTemplate"] as ControlTemplate;
            SettingTemplate = templateDic["FcMsgCollectionSettingTemplate"] as ControlTemplate;
            ComponentStyle = ComponentViewStyle.Single;
            IsResize = false;
        }


        /// <summary>
        /// Public backing field for AllMsg, so writes made directly to it raise no change
        /// notification.
        /// </summary>
        public bool isAllMsg = false;

        public string IP
        {
            get
            {
                // First() throws if no item in TotalInvItems has RelevanceControllerGuid, and the
                // attribute value is cast straight to string.
                return LogicDesign != null ? (string)LogicDesign.TotalInvItems.Where(x => x.Guid == RelevanceControllerGuid).First().GetAttribute("IP") : "";
            }
            // The setter is empty, so values written through a binding are discarded and the value
            // always comes from the controller item.
            set
            {
            }
        }
        public int Port
        {
            get
            {
                // Same lookup as IP, and the attribute is unboxed to int, so it must be stored as
                // an int.
                return LogicDesign != null ? (int)LogicDesign.TotalInvItems.Where(x => x.Guid == RelevanceControllerGuid).First().GetAttribute("Port") : 0;
            }
            set
            {
            }
        }

        public int FcPort
        {
            get
            {
                return LogicDesign != null ? (int)LogicDesign.TotalInvItems.Where(x => x.Guid == RelevanceControllerGuid).First().GetAttribute("FcPort") : 0;
            }
            set
            {
            }
        }

        /// <summary>
        /// Set by the MsgCollectInfoViewModels getter: true when no upstream FcStartCollection
        /// targets this component.
        /// </summary>
        private bool warnning = false;

        public bool AllMsg
        {
            get { return isAllMsg; }
            set
            {


                isAllMsg = value;

                RaisePropertyChanged("AllMsg");

            }
        }
        public bool Warnning
        {
            get { return warnning; }
            set
            {


                warnning = value;

                RaisePropertyChanged("Warnning");

            }
        }

        private string _VariableGuid;
        public string VariableGuid
        {
            get
            {
                return _VariableGuid;
            }
            set
            {
                SetProperty(ref _VariableGuid, value);

            }
        }

        /// <summary>
        /// 用于选择采集内容
        /// </summary>
        public Dictionary<string, string> selectedMsgDict = new Dictionary<string, string>();

        /// <summary>
        /// Reading this rebuilds state, not just the list. Each read first finds the upstream
        /// FcStartCollection and sets Warnning. Unless the mode is FullCollect, it then saves the
        /// current check marks into selectedMsgDict and recreates one row per upstream message,
        /// restoring Selected from that dictionary. For example, if messages A and B were shown
        /// with A checked and the upstream now lists A and C, the new rows are A (checked) and C
        /// (unchecked).
        /// </summary>
        [CloneParameter(CloneMode.None)]
        [JsonIgnore]
        public ObservableCollection<MsgCollectInfoSelectViewModel> MsgCollectInfoViewModels
        {
            get
            {
                // Cleared first so a removed upstream link is seen as missing instead of keeping
                // the previous object.
                preActionFcStartCollection = null;
                if (LogicDesign != null)
                {
                    // The return below only leaves the lambda for the current item, so scanning
                    // goes on and the last match found in TotalInvItems is kept.
                    LogicDesign.TotalInvItems.Select(x => x.TargetGuidList).ToList().ForEach(x =>
                    {
                        foreach (var item in x)
                        {
                            if (item.TargetGuid == Guid)
                            {
                                // The matching item is cast directly, so a linking item that is
                                // not an FcStartCollection throws InvalidCastException.
                                preActionFcStartCollection = (FcStartCollection)LogicDesign.TotalInvItems.Where(y => y.Guid == item.DesignItem.Guid).First();
                                return;
                            }
                        }
                    });
                }
                if (preActionFcStartCollection != null)
                {
                    Warnning = false;
                    // In FullCollect mode the list is left as it was, so neither rows nor
                    // selections change.
                    if ((CollectMode)preActionFcStartCollection.GetAttribute("ColMode") != CollectMode.FullCollect)
                    {
                        // Must run before Clear, because Selected lives only on the row objects
                        // and would be lost otherwise.
                        foreach (var item in msgCollectInfoViewModels)
                        {
                            if (item.Selected)
                            {
                                selectedMsgDict[item.model.Guid] = "";
                            }
                            else
                            {
                                selectedMsgDict.Remove(item.model.Guid);
                            }
                        }
                        // Clears the existing collection instead of replacing it, so views bound
                        // to this instance see the change.
                        msgCollectInfoViewModels.Clear();
                        var currSelectMsgDict = new Dictionary<string, string>();
                        foreach (var item in preActionFcStartCollection.colMsgs)
                        {
                            currSelectMsgDict[item.Guid] = "";
                            var viewModel = new MsgCollectInfoSelectViewModel(item);
                            if (selectedMsgDict.ContainsKey(item.Guid))
                            {
                                viewModel.Selected = true;
                            }
                            msgCollectInfoViewModels.Add(viewModel);
                        }
                        foreach (var item in selectedMsgDict)
                        {
                            if (currSelectMsgDict.ContainsKey(item.Key) == false)
                            {
                                currSelectMsgDict.Remove(item.Key);
                            }
                        }
                    }
                }
                else
                {
                    // No upstream link: the rows are returned unchanged and only the warning flag
                    // shows the problem.
                    Warnning = true;
                }
                return msgCollectInfoViewModels;
            }
            set
            {
                // Replaces the backing collection only when a different instance is given.
                if (value != msgCollectInfoViewModels)
                {
                    msgCollectInfoViewModels = value;
                }
            }
        }

        [CloneParameter(CloneMode.None)]
        [JsonIgnore]
        public DelegateCommand<Window> OkCommand
        {
            get
            {
                // Created lazily on first read and reused afterwards. OK and Cancel both just
                // close the window passed as the parameter and apply nothing.
                if (_OkCommand == null)
                    _OkCommand = new DelegateCommand<Window>((wins) =>
                        {
                            if (wins != null)
                            {
                                wins.Close();
                            }
                        });
                return _OkCommand;
            }
        }

        [CloneParameter(CloneMode.None)]
        [JsonIgnore]
        public DelegateCommand<Window> CancelCommand
        {
            get
            {
                if (_CancelCommand == null)
                    _CancelCommand = new DelegateCommand<Window>((wins) =>
                        {
                            if (wins != null)
                            {
                                wins.Close();
                            }
                        });
                return _CancelCommand;
            }
        }

        private ObservableCollection<MsgCollectInfoSelectViewModel> msgCollectInfoViewModels = new ObservableCollection<MsgCollectInfoSelectViewModel>();

        private FcStartCollection preActionFcStartCollection;


        private DelegateCommand<Window> _OkCommand;
        private DelegateCommand<Window> _CancelCommand;


        public override List<ComboBoxItemTreeNode> GetVariablesInternes()
        {
            var base_result = base.GetVariablesInternes();
            // Adds this component's own Guid as an external variable, marked internal, to the list
            // supplied by the base class.
            base_result.Add(new ComboBoxItemTreeNode()
            {
                Id = Guid,
                Name = "采集的FC消息数据",
                Type = VariableType.External.ToString(),
                Description = DisplayName,
                IsInternal = true,
            });
            return base_result;
        }

        public override ElementModel ExportProperties(ElementModel dataModel = null)
        {
            // Evaluated only for its side effects: it refreshes preActionFcStartCollection and
            // selectedMsgDict before they are copied.
            _ = MsgCollectInfoViewModels;
            var model = new FcMsgCollectionModel();
            base.ExportProperties(model);
            // Looks up the same controller item as IP and Port. First() throws if it is missing.
            model.fatherGuid = LogicDesign.TotalInvItems.Where(x => x.Guid == RelevanceControllerGuid).First().Guid;
            model.IsAllMsg = AllMsg;
            // With no upstream link, the mode is the enum default and colMsgs is null.
            model.colMode = preActionFcStartCollection?.ColMode ?? default(CollectMode);
            model.colMsgs = preActionFcStartCollection?.colMsgs;
            // The dictionary instance itself is stored in the model, not a copy.
            model.selectedMsgDict = selectedMsgDict;
            model.VariableGuid = VariableGuid;
            return model;
        }

        public override List<ICodeResourceService> GetCodeResourceServices(ElementModel DataModel)
        {
            var tab = CodeSnippetSpaceStringHelper.tabSig;
            var model = new FcMsgCollectionModel();
            model.fatherGuid = DataModel.GetProperty<string>("fatherGuid");
            model.IsAllMsg = DataModel.GetProperty<bool>("IsAllMsg");
            model.colMode = DataModel.GetProperty<CollectMode>("colMode");
            model.colMsgs = DataModel.GetProperty<List<MsgCollectInfo>>("colMsgs");
            model.selectedMsgDict = DataModel.GetProperty<Dictionary<string, string>>("selectedMsgDict");
            model.VariableGuid = DataModel.GetProperty<string>("VariableGuid");
            var serviceList = new List<ICodeResourceService>();
            var service = new PythonCodeResourceService(BlockType.business);
            // Example: fatherGuid "abc" gives gv.controllerabc, the controller object the
            // generated Python calls.
            var controllerName = "gv.controller" + model.fatherGuid;

            // This first line has no tab of its own. The snippet is prefixed with one tab when it
            // is set, so every line starts at the same base indent.
            var pyCode = "listMsgs=[]\r\n";
            // Collecting all messages takes priority over the per-message mode. Any other mode
            // adds no messages, so the loop below runs over an empty list.
            if (model.IsAllMsg)
            {
                pyCode += tab + "msgIdlist = " + controllerName + ".getAllColMsgInfo()\r\n"
                          + tab + "for msgId in msgIdlist:\r\n"
                          + tab + tab + "listMsgs.extend(" + controllerName + ".getColMsg(msgId))\r\n";
            }
            else if (model.colMode == CollectMode.COLLECT_BY_MSG)
            {
                // Only messages whose Guid is a key in selectedMsgDict are emitted. For example, a
                // selected message with id 5 produces
                // listMsgs.extend(gv.controllerabc.getColMsg(5)).
                foreach (var item in model.colMsgs)
                {
                    if (model.selectedMsgDict.ContainsKey(item.Guid))
                    {
                        pyCode += tab + $"listMsgs.extend({controllerName}.getColMsg({item.id}))" + "\r\n";
                    }
                }
            }
            // Each message becomes an instance of the class named Object plus this block's Guid,
            // with msgId, timestamp and raw stored in s_0001 to s_0003. It is then appended to the
            // list variable named gv.var_ plus VariableGuid.
            var varName = "gv.var_" + model.VariableGuid;
            pyCode = pyCode + tab + "for msg in listMsgs:\r\n"
                            + tab + tab + "obj = Object" + DataModel.Guid + "()\r\n"
                            + tab + tab + "obj.s_0001 = msg.msgId\r\n"
                            + tab + tab + "obj.s_0002 = msg.timestamp\r\n"
                            + tab + tab + "obj.s_0003 = msg.raw\r\n"
                            + tab + tab + varName + ".append(obj)\r\n";
            // The snippet is keyed by this block's Guid and returned as the only service.
            service.SetCodeSnippet(new CodeSnippet(DataModel.Guid, tab + pyCode));
            serviceList.Add(service);
            return serviceList;
        }
    }


    /// <summary>
    /// Row view model for one collectable message. Id, Name, CountMode and ColCount read and write
    /// the wrapped model, and each raises a notification only when the value actually changes.
    /// </summary>
    class MsgCollectInfoSelectViewModel : BindableBase
    {

        /// <summary>
        /// Replaced by the model passed to the other constructor, so edits through the properties
        /// change that shared MsgCollectInfo.
        /// </summary>
        public MsgCollectInfo model = new MsgCollectInfo();

        public MsgCollectInfoSelectViewModel(MsgCollectInfo model)
        {
            this.model = model;
        }
        public MsgCollectInfoSelectViewModel()
        {

        }
        public int Id
        {
            get { return model.id; }
            set
            {
                if (model.id == value)
                    return;

                model.id = value;

                RaisePropertyChanged("Id");

            }
        }
        public string Name
        {
            get { return model.name; }
            set
            {
                if (model.name == value)
                    return;

                model.name = value;

                RaisePropertyChanged("Name");

            }
        }

        public DataCountMode CountMode
        {
            get { return model.CountMode; }
            set
            {
                if (model.CountMode == value)
                    return;

                model.CountMode = value;

                RaisePropertyChanged("CountMode");
            }
        }

        public int ColCount
        {
            get { return model.colCount; }
            set
            {
                if (model.colCount == value)
                    return;

                model.colCount = value;

                RaisePropertyChanged("ColCount");

            }
        }

        private bool selected;

        /// <summary>
        /// Held only in this wrapper, not in MsgCollectInfo, so FcMsgCollection copies it into
        /// selectedMsgDict to keep it across rebuilds.
        /// </summary>
        public bool Selected
        {
            get { return selected; }
            set
            {
                if (selected == value)
                    return;

                selected = value;

                RaisePropertyChanged("Selected");
            }
        }

    }

}
