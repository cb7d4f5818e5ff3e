/*
 * Builds a designer block that takes FC signal data from an upstream start-collection block and
 * generates Python code that copies each collected message into a list variable. It finds its
 * controller through RelevanceControllerGuid. It finds its upstream FcStartCollection by scanning
 * every item's TargetGuidList for this block's Guid. Reading SigCollectInfoViewModels performs
 * that scan and rebuilds the selectable signal list. ExportProperties reads that property first,
 * so the exported model carries the upstream mode, signals and current selections.
 * GetCodeResourceServices later turns such an exported model into a business-block Python snippet.
 */
using SelviRa.Core.Helpers;
using SelviRa.FcControllerComponents.Models.ExportModel;
using SelviRa.Core.Services;
using SelviRa.Interfaces;
using SelviRa.Model.ExportModel;
using SelviRa.Model.InnerModel;
using SelviRa.Model.InnerModel.TreeNode;
using SelviRa.Toolkit.ViewMdoels;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Mvvm;
using System.Windows;
using System.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SelviRa.FcControllerComponents.ViewModels
{
    internal class FcSignalCollection : InvokableBase
    {
        /// <summary>
        /// Pack URI into this assembly's style resource; the three template keys used in the
        /// constructor are looked up in it.
        /// </summary>
        private const string TemplateUri = @"pack://application:,,,/SelviRa.FcControllerComponents;component/Resource/Styles/FcControllerComponentsStyles.xaml";
        private static ResourceDictionary templateDic;

        /// <summary>
        /// Loads the style dictionary once for the type, so every instance takes its templates from
        /// the same ResourceDictionary.
        /// </summary>
        static FcSignalCollection()
        {
            templateDic = new ResourceDictionary { Source = new Uri(TemplateUri) };
        }

        public FcSignalCollection()
        {
            // Lookups use 'as', so a missing or mistyped template leaves the property null instead
            // of throwing.
            ViewTemplate = templateDic["FcSignalCollectionViewTemplate"] as ControlTemplate;
            SettingTemplate = templateDic["FcSignalCollectionSettingTemplate"] as ControlTemplate;
            ComplexSettingTemplate = templateDic["FcSignalCollectionComplexSettingTemplate"] as ControlTemplate;
            ComponentStyle = SelviRa.Core.Helpers.ComponentViewStyle.Style4;
            IsResize = false;
        }

        /// <summary>
        /// Read-only in practice: the value comes from the controller item's 'IP' attribute and the
        /// setter discards assignments. First() throws if no item has RelevanceControllerGuid, and
        /// an empty string is returned when LogicDesign is null.
        /// </summary>
        public string IP
        {
            get
            {
            
                if (LogicDesign != null)
                {
                    return (string)LogicDesign.TotalInvItems.Where(x => x.Guid == RelevanceControllerGuid).First().GetAttribute("IP");
                }
                return "";
            }
            set
            {  }
        }

        /// <summary>
        /// Same lookup as IP, but the attribute is unboxed to int, so a missing or non-int 'Port'
        /// attribute throws; 0 without a LogicDesign.
        /// </summary>
        public int Port
        {
            get
            {
                if (LogicDesign != null)
                {
                    return (int)LogicDesign.TotalInvItems.Where(x => x.Guid == RelevanceControllerGuid).First().GetAttribute("Port");
                }
                return 0;
            }
            set
            { }
        }

        /// <summary>
        /// Same controller lookup and int unboxing as Port, for the 'FcPort' attribute.
        /// </summary>
        public int FcPort
        {
            get
            {
                if (LogicDesign != null)
                {
                    return (int)LogicDesign.TotalInvItems.Where(x => x.Guid == RelevanceControllerGuid).First().GetAttribute("FcPort");
                }
                return 0;
            }
            set
            { }
        }
        /// <summary>
        /// Backing field for AllSig. When it is exported as IsAllSig and is true, code generation
        /// ignores per-signal selections and collects every signal the controller reports.
        /// </summary>
        public bool isAllSig;

        public bool AllSig
        {
            get
            {
                return isAllSig;
            }
            set
            {
                isAllSig = value;
                RaisePropertyChanged("AllSig");
            }
        }

        /// <summary>
        /// Set by the SigCollectInfoViewModels getter: true when no upstream FcStartCollection
        /// targets this block, false once one is found.
        /// </summary>
        private bool warnning;
        public bool Warnning
        {
            get
            {
                return warnning;
            }
            set
            {
                warnning = value;
                RaisePropertyChanged("Warnning");
            }
        }

        /// <summary>
        /// Upstream start-collection block, reset and re-resolved on each read of
        /// SigCollectInfoViewModels; null when nothing targets this block.
        /// </summary>
        private FcStartCollection preActionFcStartCollection;

        /// <summary>
        /// Keys are Guids of signals checked by the user and values are always empty strings, so
        /// the dictionary acts as a set that outlives list rebuilds and is exported.
        /// </summary>
        public Dictionary<string, string> selectedSigDict = new Dictionary<string, string>();


        /// <summary>
        /// Guid of the target list variable; generated code appends to gv.var_ followed by this
        /// value.
        /// </summary>
        private string _VariableGuid;
        public string VariableGuid
        {
            get { return _VariableGuid; }
            set { SetProperty(ref _VariableGuid, value); }
        }



        private ObservableCollection<SigCollectInfoSelectViewModel> sigCollectInfoViewModels = new ObservableCollection<SigCollectInfoSelectViewModel>();

        [Model.Attributes.CloneParameter(Model.Attributes.CloneMode.Ignore)]
        [JsonIgnore] // 防止重复序列化
        public ObservableCollection<SigCollectInfoSelectViewModel> SigCollectInfoViewModels
        {
            get
            {
                // Reset first so a removed link is noticed and Warnning turns true.
                preActionFcStartCollection = null;
                if (LogicDesign != null)
                {
                    // The return inside the lambda only leaves the current item's list, so
                    // scanning goes on and the last matching item wins. The cast throws if that
                    // item is not an FcStartCollection.
                    LogicDesign.TotalInvItems.Select(x => x.TargetGuidList)?.ToList().ForEach(x => {
                         foreach (var item in x)
                        {
                            if (item.TargetGuid == this.Guid)
                            {
                                preActionFcStartCollection =(FcStartCollection) LogicDesign.TotalInvItems.Where(y => y.Guid == item.DesignItem.Guid).First();
                                return;

                            }
                        }
                    });
                }
                if (preActionFcStartCollection != null)
                {
                    this.Warnning=false;
                    // When the upstream mode is the default CollectMode, the existing list and
                    // dictionary are left as they are.
                    if ((CollectMode)preActionFcStartCollection.GetAttribute("ColMode") != default(CollectMode))
                    {
                        // Selections are harvested from the old view models before clearing them;
                        // otherwise checks made since the last read would be lost.
                        foreach (var item in sigCollectInfoViewModels)
                        {
                            if (item.Selected) { selectedSigDict[item.model.Guid] = ""; }
                            else { selectedSigDict.Remove(item.model.Guid); }
                        }
                        sigCollectInfoViewModels.Clear();
                        Dictionary<string, string> currentSigDict = new Dictionary<string,string>();
                        // Rebuilds one view model per upstream signal and restores its check from
                        // the dictionary. Example: with upstream signals A, B and C, and only A
                        // selected earlier, this gives three rows with only A checked.
                        foreach (var item in preActionFcStartCollection.colSignals)
                        {
                            currentSigDict[item.Guid] = "";
                            SigCollectInfoSelectViewModel s = new SigCollectInfoSelectViewModel(item);
                            if (selectedSigDict.ContainsKey(item.Guid)) s.Selected = true;
                            sigCollectInfoViewModels.Add(s);
                        }
                        foreach (var item in selectedSigDict)
                        {
                            if (!currentSigDict.ContainsKey(item.Key))
                            {
                            
                                currentSigDict.Remove(item.Key);
                            }
                        }
                    }
                  }
                else
                {
                    this.Warnning = true;

                }
                // The same collection instance is returned even after a rebuild, so bindings
                // receive Clear and Add notifications.
                return sigCollectInfoViewModels;

            }
            set
            {
                // Only swaps the backing collection; no change notification is raised.
                if (value != sigCollectInfoViewModels)
                {
                    sigCollectInfoViewModels = value;
                    
                }
            }
        }

        private DelegateCommand<Window> _OkCommand;
        [Model.Attributes.CloneParameter(Model.Attributes.CloneMode.Ignore)]
        [JsonIgnore] // 防止重复序列化
        public DelegateCommand<Window> OkCommand
        {
            // OK and Cancel both only close the passed window and neither copies or restores state
            // itself; checks are folded into selectedSigDict on the next read of
            // SigCollectInfoViewModels.
            get
            {
                if (_OkCommand == null)
                {
                    _OkCommand = new DelegateCommand<Window>(wins => { wins?.Close(); });
                }
                return _OkCommand;
            }
        }

        private DelegateCommand<Window> _CancelCommand;
        [Model.Attributes.CloneParameter(Model.Attributes.CloneMode.Ignore)]
        [JsonIgnore] // 防止重复序列化
        public DelegateCommand<Window> CancelCommand
        {
            get
            {
                if (_CancelCommand == null)
                {
                    _CancelCommand = new DelegateCommand<Window>(wins => { wins?.Close(); });
                }
                return _CancelCommand;
            }
        }

        public override List<ComboBoxItemTreeNode> GetVariablesInternes()
        {
            var variables = base.GetVariablesInternes();

            // Adds one internal variable entry to the base list, keyed by this block's Guid and
            // described by its DisplayName.
            variables.Add(new ComboBoxItemTreeNode()
            {
                Id = Guid,
                Name = "采集的FC信号数据",
                Type = Model.Enums.VariableType.Var.ToString(),
                Description = DisplayName,
                IsInternal = true,
            });
            return variables;
        }

        public override ElementModel ExportProperties(ElementModel dataModel = null)
        {
            // Discarded read runs the getter for its side effects: it resolves
            // preActionFcStartCollection and folds current checks into selectedSigDict before they
            // are copied below.
            _ = SigCollectInfoViewModels;
            var model = new FcSignalCollectionModel();
            base.ExportProperties(model);
            // Looks up the controller only to read back its Guid, so this throws when
            // RelevanceControllerGuid matches no item or LogicDesign is null.
            model.fatherGuid = LogicDesign.TotalInvItems.Where(x => x.Guid == RelevanceControllerGuid).First().Guid;
            model.IsAllSig = AllSig;
            // Without an upstream block the mode falls back to default and colSignals becomes
            // null.
            model.colMode = preActionFcStartCollection?.ColMode ?? default(CollectMode);
            model.colSignals = preActionFcStartCollection?.colSignals;
            model.selectedSigDict = selectedSigDict;
            model.VariableGuid = VariableGuid;
            return model;
        }

        public override List<ICodeResourceService> GetCodeResourceServices(ElementModel DataModel)
        {
            var tab = CodeSnippetSpaceStringHelper.tabSig;
            // Works only from the exported model's properties, not from this instance's fields.
            var model = new FcSignalCollectionModel();
            model.fatherGuid = DataModel.GetProperty<string>("fatherGuid");
            model.IsAllSig = DataModel.GetProperty<bool>("IsAllSig");
            model.colMode = DataModel.GetProperty<CollectMode>("colMode");
            model.colSignals = DataModel.GetProperty<List<SignalCollectInfo>>("colSignals");
            model.selectedSigDict = DataModel.GetProperty<Dictionary<string, string>>("selectedSigDict");
            model.VariableGuid = DataModel.GetProperty<string>("VariableGuid");
            var serviceList = new List<ICodeResourceService>();
            var service = new PythonCodeResourceService(BlockType.business);
            // Python name of the controller object; for example, fatherGuid 'abc' gives
            // gv.controllerabc.
            var controllerName = "gv.controller" + model.fatherGuid;


            // This first line has no indent of its own; the tab added in SetCodeSnippet supplies
            // it, while every later line carries its own tab.
            var pyCode = "listSigs=[]\r\n";
            if (model.IsAllSig)
            {
                // All-signal mode asks the controller at run time for every message id, then every
                // position in each, and gathers each signal.
                pyCode += tab + "msgIdlist = " + controllerName + ".getAllColMsgInfo()\r\n"
                          + tab + "for msgId in msgIdlist:\r\n"
                          + tab + tab + "poslist = " + controllerName + ".getAllColSigInfo(msgId)\r\n"
                          + tab + tab + "for pos in poslist:\r\n"
                          + tab + tab + tab + "rObj = " + controllerName + ".getColSig(msgId, pos)\r\n"
                          + tab + tab + tab + "listSigs.extend(rObj)\r\n";
            }
            else
            {
                // Otherwise only ListSignal mode emits code: one extend for each upstream signal
                // whose Guid is in selectedSigDict. In any other mode listSigs stays empty.
                // Example: msgId 3 and signalPos 1 yield
                // listSigs.extend(gv.controllerabc.getColSig(3,1)).
                if (model.colMode == CollectMode.ListSignal)
                {
                    foreach (var item in model.colSignals)
                    {
                        if (model.selectedSigDict.ContainsKey(item.Guid))
                        {
                            pyCode += tab + $"listSigs.extend({controllerName}.getColSig({item.msgId},{item.signalPos}))" + "\r\n";
                        }
                    }          
                }
            }
            var varName = "gv.var_"+model.VariableGuid;
            // Each gathered message becomes an instance of the class named Object plus this
            // block's Guid. Its msgId, pos, timestamp and raw are copied into s_0001 to s_0004,
            // and the instance is appended to the target variable.
            pyCode = pyCode + tab + "for msg in listSigs:\r\n"
                            + tab + tab + "obj = Object"+DataModel.Guid+"()\r\n"
                            + tab + tab + "obj.s_0001 = msg.msgId\r\n"
                            + tab + tab + "obj.s_0002 = msg.pos\r\n"
                            + tab + tab + "obj.s_0003 = msg.timestamp\r\n"
                            + tab + tab + "obj.s_0004 = msg.raw\r\n"
                            + tab + tab + varName + ".append(obj)\r\n";
            // The snippet is keyed by the block's Guid and returned as the only service in the
            // list.
            service.SetCodeSnippet(new CodeSnippet(DataModel.Guid, tab + pyCode));
            serviceList.Add(service);
            return serviceList;
        }

    }
}
