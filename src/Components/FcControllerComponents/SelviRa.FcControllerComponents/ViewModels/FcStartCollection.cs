/*
 * Edits the settings for starting data collection on a controller, turns them into script text,
 * and provides a matching stop element. The start view model keeps plain message and signal lists.
 * Observable collections of item view models wrap the same objects, and CollectionChanged handlers
 * mirror adds and removes back into the plain lists. Export copies the settings and the parent
 * controller's Guid into FcStartCollectionModel. Code generation reads that model back by property
 * name and emits one add call per message or signal, then one startCol call. The stop element
 * exports only the controller Guid and emits a single stopCol call.
 */
using SelviRa.Core;
using SelviRa.Core.Helpers;
using SelviRa.Core.Services;
using SelviRa.FcControllerComponents.Models.ExportModel;
using SelviRa.Interfaces;
using SelviRa.Model.Attributes;
using SelviRa.Model.ExportModel;
using SelviRa.Model.InnerModel;
using SelviRa.Toolkit.ViewMdoels;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SelviRa.FcControllerComponents.ViewModels
{
    class FcStartCollection : InvokableBase
    {
        /// <summary>
        /// Export and code generation read these lists. The view-model collections wrap their
        /// entries on first access, and the handlers keep the lists in step after that, so
        /// replacing a list after that point would leave the two apart.
        /// </summary>
        public List<MsgCollectInfo> colMsgs = new List<MsgCollectInfo>();
        public List<SignalCollectInfo> colSignals = new List<SignalCollectInfo>();

        private CollectTimeMode colTimeMode = CollectTimeMode.END_CONDITION;
        private CollectMode colMode = CollectMode.COLLECT_BY_SIGNAL;
        private SignalCollectInfoViewModel endConditionSignal = new SignalCollectInfoViewModel();

        /// <summary>
        /// Default end-condition signal length; it is exported and passed to startCol unchanged.
        /// </summary>
        public int endColSignalLen = 4;

        /// <summary>
        /// The linked controller is the first item in LogicDesign.TotalInvItems whose Guid equals
        /// RelevanceControllerGuid, and its IP attribute is returned. First() throws if no item
        /// matches. Without a LogicDesign the result is an empty string. The setter discards
        /// assignments, so the value is read-only in practice.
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
            set { }
        }

        /// <summary>
        /// Same controller lookup as IP, cast to int; with no LogicDesign the result is 0.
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
            set { }
        }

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
            set { }
        }
        /// <summary>
        /// Pack URI of the component assembly's style dictionary, which holds both the view and
        /// setting templates.
        /// </summary>
        private const string TemplateUri = "pack://application:,,,/SelviRa.FcControllerComponents;component/Resource/Styles/FcControllerComponentsStyles.xaml";
        private static ResourceDictionary templateDic;

        /// <summary>
        /// Created lazily by MsgCollectInfoViewModels. The property setter attaches no handler, so
        /// only a collection built by the getter mirrors edits into colMsgs.
        /// </summary>
        public ObservableCollection<MsgCollectInfoViewModel> msgCollectInfoViewModels;

        [CloneParameter(CloneMode.Simple)]
        public ObservableCollection<MsgCollectInfoViewModel> MsgCollectInfoViewModels
        {
            // On first read, each colMsgs entry is wrapped in a view model that shares that same
            // object. The handler is subscribed only after the loop, so these initial adds are not
            // appended to colMsgs a second time.
            get
            {
                if (msgCollectInfoViewModels == null)
                {
                    msgCollectInfoViewModels = new ObservableCollection<MsgCollectInfoViewModel>();

                    foreach (var item in colMsgs)
                    {
                        msgCollectInfoViewModels.Add(new MsgCollectInfoViewModel(item));
                    }
                    MsgCollectInfoViewModels.CollectionChanged += MsgCollectInfoViewModels_CollectionChanged;
                }
                return msgCollectInfoViewModels;
            }
            set
            {
                if (value != msgCollectInfoViewModels)
                {
                    msgCollectInfoViewModels = value;
                }
            }
        }

        public CollectTimeMode ColTimeMode
        {
            get
            {
                return colTimeMode;
            }
            set
            {
                // The equality guard skips redundant change notifications; the other setters in
                // this class follow the same pattern.
                if (colTimeMode == value) return;
                colTimeMode = value;
                RaisePropertyChanged("ColTimeMode");
            }
        }

        public CollectMode ColMode
        {
            get
            {
                return colMode;
            }
            set
            {
                if (colMode == value) return;
                colMode = value;
                RaisePropertyChanged("ColMode");
            }
        }

        public TimeSpan catchTimeSpan;
        public TimeSpan CatchTimeSpan
        {
            get { return catchTimeSpan; }
            set
            {
                if (catchTimeSpan == value) return;
                SetProperty(ref catchTimeSpan, value);
            }
        }

        public SignalCollectInfoViewModel EndConditionSignal
        {
            get
            {
                return endConditionSignal;
            }
            set
            {
                if (endConditionSignal == value) return;
                endConditionSignal = value;
                RaisePropertyChanged("EndConditionSignal");
            }
        }
        public int endColMsgId;
        public int EndColMsgId
        {
            get { return endColMsgId; }
            set
            {
                if (endColMsgId == value) return;
                SetProperty(ref endColMsgId, value);
            }
        }

        public int endColSignalPos;
        public int EndColSignalPos
        {
            get { return endColSignalPos; }
            set
            {
                if (endColSignalPos == value) return;
                SetProperty(ref endColSignalPos, value);
            }
        }
        public int EndColSignalLen
        {
            get { return endColSignalLen; }
            set
            {
                if (endColSignalLen == value) return;
                SetProperty(ref endColSignalLen, value);
            }
        }

        private string endColSignalValueHex;
        /// <summary>
        /// Display text derived from EndColSignalValue; writing it does not change the numeric
        /// value, which is the only form exported.
        /// </summary>
        public string EndColSignalValueHex
        {
            get { return endColSignalValueHex; }
            set
            {
                if (endColSignalValueHex == value) return;
                SetProperty(ref endColSignalValueHex, value);
            }
        }
        private string endColSignalValueBin;
        public string EndColSignalValueBin
        {
            get { return endColSignalValueBin; }
            set
            {
                if (endColSignalValueBin == value) return;
                SetProperty(ref endColSignalValueBin, value);
            }
        }


        public int endColSignalValue;
        /// <summary>
        /// Setting the value also refreshes the hex and binary text, e.g. 10 gives "a" and "1010",
        /// and -1 gives "ffffffff" in two's complement. Because the guard returns early on an equal
        /// value, both texts stay null until the value first moves away from its initial 0.
        /// </summary>
        public int EndColSignalValue
        {
            get { return endColSignalValue; }
            set
            {
                if (endColSignalValue == value) return;
                SetProperty(ref endColSignalValue, value);
                EndColSignalValueHex = Convert.ToString(value, 16);
                EndColSignalValueBin = Convert.ToString(value, 2);
            }
        }
        private ObservableCollection<SignalCollectInfoViewModel> signalCollectInfoViewModels;
        [CloneParameter(CloneMode.Simple)]
        public ObservableCollection<SignalCollectInfoViewModel> SignalCollectInfoViewModels
        {
            // Built lazily the same way as the message collection: entries are wrapped first, then
            // the handler is attached. There is no setter, so this instance stays the synced one.
            get
            {
                if (signalCollectInfoViewModels == null)
                {
                    signalCollectInfoViewModels = new ObservableCollection<SignalCollectInfoViewModel>();

                    foreach (var item in colSignals)
                    {
                        signalCollectInfoViewModels.Add(new SignalCollectInfoViewModel(item));
                    }
                    SignalCollectInfoViewModels.CollectionChanged += SignalCollectInfoViewModels_CollectionChanged;
                }
                return signalCollectInfoViewModels;
            }
        }
        /// <summary>
        /// Mirrors item additions and removals into colSignals by their wrapped model objects, so
        /// colSignals always holds what export sees. Remove drops the first matching reference
        /// only. Clear() raises a Reset event that carries neither list, so it leaves colSignals
        /// untouched.
        /// </summary>
        private void SignalCollectInfoViewModels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (object item in e.NewItems)
                {
                    colSignals.Add((item as SignalCollectInfoViewModel).model);
                }
            }

            if (e.OldItems != null)
            {
                foreach (object item in e.OldItems)
                {
                    colSignals.Remove((item as SignalCollectInfoViewModel).model);
                }
            }
        }
        /// <summary>
        /// Same mirroring as for signals, applied to colMsgs. Each view model's model field is the
        /// object that is added or removed.
        /// </summary>
        private void MsgCollectInfoViewModels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (object item in e.NewItems)
                {
                    colMsgs.Add((item as MsgCollectInfoViewModel).model);
                }
            }

            if (e.OldItems != null)
            {
                foreach (object item in e.OldItems)
                {
                    colMsgs.Remove((item as MsgCollectInfoViewModel).model);
                }
            }
        }

        /// <summary>
        /// The command is created on first access and cached. Adding to the observable collection
        /// fires the handler, which appends the new blank MsgCollectInfo to colMsgs.
        /// </summary>
        private DelegateCommand<object> addColMsg;
        [CloneParameter(CloneMode.Simple)]
        [JsonIgnore]
        public DelegateCommand<object> AddColMsg => addColMsg ?? (addColMsg = new DelegateCommand<object>(obj =>
        {
            MsgCollectInfoViewModels.Add(new MsgCollectInfoViewModel());
        }));

        /// <summary>
        /// The parameter is the row's view model. Any other type becomes null, Remove returns
        /// false, and both lists stay unchanged.
        /// </summary>
        private DelegateCommand<object> delColMsg;
        [CloneParameter(CloneMode.Simple)]
        [JsonIgnore]
        public DelegateCommand<object> DelColMsg => delColMsg ?? (delColMsg = new DelegateCommand<object>(obj =>
        {
            MsgCollectInfoViewModels.Remove(obj as MsgCollectInfoViewModel);
        }));

        /// <summary>
        /// Adds a blank signal row; the handler appends its model to colSignals.
        /// </summary>
        private DelegateCommand<object> addColSignal;
        [CloneParameter(CloneMode.Simple)]
        [JsonIgnore]
        public DelegateCommand<object> AddColSignal => addColSignal ?? (addColSignal = new DelegateCommand<object>(obj =>
        {
            SignalCollectInfoViewModels.Add(new SignalCollectInfoViewModel());
        }));

        private DelegateCommand<object> delColSig;
        [CloneParameter(CloneMode.Simple)]
        [JsonIgnore]
        public DelegateCommand<object> DelColSig => delColSig ?? (delColSig = new DelegateCommand<object>(obj =>
        {
            SignalCollectInfoViewModels.Remove(obj as SignalCollectInfoViewModel);
        }));

        /// <summary>
        /// OK and Cancel behave identically. Each only closes the window passed as the parameter
        /// and does nothing when it is null. Neither reads, commits nor restores any property.
        /// </summary>
        private DelegateCommand<Window> _OkCommand;
        [CloneParameter(CloneMode.Simple)]
        [JsonIgnore]
        public DelegateCommand<Window> OkCommand
        {
            get
            {
                if (_OkCommand == null)
                {
                    _OkCommand = new DelegateCommand<Window>(wins =>
                    {
                        wins?.Close();
                    });
                }

                return _OkCommand;
            }
        }

        private DelegateCommand<Window> _CancelCommand;
        [CloneParameter(CloneMode.Simple)]
        [JsonIgnore]
        public DelegateCommand<Window> CancelCommand
        {
            get
            {
                if (_CancelCommand == null)
                {
                    _CancelCommand = new DelegateCommand<Window>(wins =>
                    {
                        wins?.Close();
                    });
                }

                return _CancelCommand;
            }
        }

        /// <summary>
        /// Loads the resource dictionary once per type rather than per instance.
        /// </summary>
        static FcStartCollection()
        {
            templateDic = new ResourceDictionary() { Source = new Uri(TemplateUri) };
        }

        /// <summary>
        /// Templates are looked up by key. The as cast yields null instead of throwing when the
        /// entry is not a ControlTemplate.
        /// </summary>
        public FcStartCollection() : base()
        {
            ViewTemplate = templateDic["FcStartCollectionViewTemplate"] as ControlTemplate;
            SettingTemplate = templateDic["FcStartCollectionSettingTemplate"] as ControlTemplate;

            this.ComponentStyle = Core.Helpers.ComponentViewStyle.FancyStyle;
            this.IsResize = false;
        }

        /// <summary>
        /// Answers only "ColMode" with the current collect mode; every other name gives null.
        /// </summary>
        public override object GetAttribute(string AttributeName)
        {
            if (AttributeName == "ColMode")
            {
                return ColMode;
            }
            return null;
        }

        /// <summary>
        /// Ignores the dataModel argument and builds a fresh model, letting the base fill the
        /// common fields first. LogicDesign must be set and must contain the linked controller, or
        /// the lookup throws. The lookup's Guid equals RelevanceControllerGuid.
        /// </summary>
        public override ElementModel ExportProperties(ElementModel dataModel = null)
        {
            var model = new FcStartCollectionModel();

            base.ExportProperties(model);

            model.fatherGuid = LogicDesign.TotalInvItems.Where(x => x.Guid == RelevanceControllerGuid).First().Guid;
            
            model.ColTimeMode = ColTimeMode;
            model.CatchTimeSpan = CatchTimeSpan;
            model.EndColMsgId = EndColMsgId;
            model.EndColSignalPos = EndColSignalPos;
            model.EndColSignalLen = EndColSignalLen;
            model.EndColSignalValue = EndColSignalValue;

            model.colMode = ColMode;
            // The lists are passed by reference, so the exported model shares them with later
            // edits made here.
            model.colMsgs = colMsgs;
            model.colSignals = colSignals;

            return model;
        }

        /// <summary>
        /// Works only from the DataModel argument, not from this instance's fields, so the property
        /// names read here must match those set in ExportProperties. All lines go into one snippet
        /// keyed by the element's Guid.
        /// </summary>
        public override List<ICodeResourceService> GetCodeResourceServices(ElementModel DataModel)
        {
            var model = new FcStartCollectionModel();

            model.fatherGuid = DataModel.GetProperty<string>("fatherGuid");
            model.colMode = DataModel.GetProperty<CollectMode>("colMode");
            model.ColTimeMode = DataModel.GetProperty<CollectTimeMode>("ColTimeMode");
            model.CatchTimeSpan = DataModel.GetProperty<TimeSpan>("CatchTimeSpan");
            model.EndColMsgId = DataModel.GetProperty<int>("EndColMsgId");
            model.EndColSignalPos = DataModel.GetProperty<int>("EndColSignalPos");
            model.EndColSignalLen = DataModel.GetProperty<int>("EndColSignalLen");
            model.EndColSignalValue = DataModel.GetProperty<int>("EndColSignalValue");
            model.colMsgs = DataModel.GetProperty<List<MsgCollectInfo>>("colMsgs");
            model.colSignals = DataModel.GetProperty<List<SignalCollectInfo>>("colSignals");

            // The indent string is appended after each add line's break and prepended once before
            // the whole content. As a result, every line sits at the same indent.
            var space = CodeSnippetSpaceStringHelper.tabSig;

            var list = new List<ICodeResourceService>();
            var CodeResourceService = new PythonCodeResourceService(BlockType.Base);
            // Script variable name made by appending the controller Guid to a fixed prefix, giving
            // each controller its own name.
            var gvController = "gv.controller" + model.fatherGuid;
            var content = "";
            // If colMode matches neither branch, only the startCol line is emitted.
            if (model.colMode == CollectMode.COLLECT_BY_MSG)
            {
                foreach (var msg in model.colMsgs)
                {
                    // Written as Python boolean literals. By-number sets only isNum, by-time sets
                    // only isTime, and any other count mode leaves both False.
                    var isNum = "False";
                    var isTime = "False";

                    if (msg.CountMode == DataCountMode.COUNT_BY_NUMBER)
                    {
                        isNum = "True";
                    }
                    else if (msg.CountMode == DataCountMode.COUNT_BY_TIME)
                    {
                        isTime = "True";
                    }

                    // For example, id 291 counted by number with colCount 100 under fatherGuid
                    // "abc" gives gv.controllerabc.addColMsg(291,True,False,100).
                    content += $"{gvController}.addColMsg({msg.id},{isNum},{isTime},{msg.colCount})" + "\r\n" + space;
                }

            }
            else if (model.colMode == CollectMode.COLLECT_BY_SIGNAL)
            {
                foreach (var signal in model.colSignals)
                {
                    var isNum = "False";
                    var isTime = "False";

                    if (signal.CountMode == DataCountMode.COUNT_BY_NUMBER)
                    {
                        isNum = "True";
                    }
                    else if (signal.CountMode == DataCountMode.COUNT_BY_TIME)
                    {
                        isTime = "True";
                    }

                    // Arguments follow the order msgId, signalPos, signalLen, the two flags, then
                    // colCount, e.g. addColSig(291,8,4,False,True,10) for a by-time signal.
                    content += $"{gvController}.addColSig({signal.msgId},{signal.signalPos},{signal.signalLen},{isNum},{isTime},{signal.colCount})" + "\r\n" + space;
                }
            }

            // The time mode is written as its enum integer and the span as whole seconds truncated
            // toward zero, so 90.7 s gives 90. The end-condition fields always follow, whatever
            // the time mode is.
            content += $"{gvController}.startCol({(int)model.ColTimeMode},{(int)model.CatchTimeSpan.TotalSeconds},{model.EndColMsgId},{model.EndColSignalPos},{model.EndColSignalLen},{model.EndColSignalValue})" + "\r\n";


            // The indent is prepended here to cover the first line; the following lines received
            // it from the loop.
            CodeResourceService.SetCodeSnippet(new CodeSnippet(DataModel.Guid, space + content));

            list.Add(CodeResourceService);

            return list;
        }
    }

    /// <summary>
    /// Wraps one MsgCollectInfo and writes each property straight into it. The object held in
    /// colMsgs therefore changes in place, and no copy-back step is needed.
    /// </summary>
    class MsgCollectInfoViewModel : BindableBase
    {
        public MsgCollectInfo model = new MsgCollectInfo();
        /// <summary>
        /// Shares the passed object instead of copying it. The parameterless constructor keeps the
        /// blank model from the field initializer.
        /// </summary>
        public MsgCollectInfoViewModel(MsgCollectInfo model)
        {
            this.model = model;
        }

        public MsgCollectInfoViewModel()
        {
            
        }
        public int Id
        {
            get { return model.id; }
            set
            {
                if (model.id == value) return;
                model.id = value;
                RaisePropertyChanged("Id");
            }
        }

        /// <summary>
        /// Name is kept on the model but is not part of the generated addColMsg call.
        /// </summary>
        public string Name
        {
            get { return model.name; }
            set
            {
                if (model.name == value) return;
                model.name = value;
                RaisePropertyChanged("Name");
            }
        }

        public DataCountMode CountMode
        {
            get { return model.CountMode; }
            set
            {
                if (model.CountMode == value) return;
                model.CountMode = value;
                RaisePropertyChanged("CountMode");
            }
        }

        public int ColCount
        {
            get { return model.colCount; }
            set
            {
                if (model.colCount == value) return;
                model.colCount = value;
                RaisePropertyChanged("ColCount");
            }
        }
    }

    /// <summary>
    /// Wraps one SignalCollectInfo the same way. Edits land directly in the object held by
    /// colSignals.
    /// </summary>
    class SignalCollectInfoViewModel : BindableBase
    {
        public SignalCollectInfo model = new SignalCollectInfo();

        public SignalCollectInfoViewModel(SignalCollectInfo model)
        {
            this.model = model;
        }

        public SignalCollectInfoViewModel()
        {
            
        }

        public int MsgId
        {
            get { return model.msgId; }
            set
            {
                if (model.msgId == value) return;
                model.msgId = value;
                RaisePropertyChanged("MsgId");
            }
        }

        public int SignalPos
        {
            get { return model.signalPos; }
            set
            {
                if (model.signalPos == value) return;
                model.signalPos = value;
                RaisePropertyChanged("SignalPos");
            }
        }

        public int SignalLen
        {
            get { return model.signalLen; }
            set
            {
                if (model.signalLen == value) return;
                model.signalLen = value;
                RaisePropertyChanged("SignalLen");
            }
        }

        public DataCountMode CountMode
        {
            get { return model.CountMode; }
            set
            {
                if (model.CountMode == value) return;
                model.CountMode = value;
                RaisePropertyChanged("CountMode");
            }
        }

        public int ColCount
        {
            get { return model.colCount; }
            set
            {
                if (model.colCount == value) return;
                model.colCount = value;
                RaisePropertyChanged("ColCount");
            }
        }
    }

    /// <summary>
    /// Stop counterpart of FcStartCollection; it carries only the parent controller Guid and cannot
    /// be opened by double-click.
    /// </summary>
    class FcStopCollection : InvokableBase
    {
        private const string TemplateUri = "pack://application:,,,/SelviRa.FcControllerComponents;component/Resource/Styles/FcControllerComponentsStyles.xaml";
        private static ResourceDictionary templateDic;

        static FcStopCollection()
        {
            templateDic = new ResourceDictionary() { Source = new Uri(TemplateUri) };
        }

        public FcStopCollection() : base()
        {
            ViewTemplate = templateDic["FcStopCollectionViewTemplate"] as ControlTemplate;
            SettingTemplate = templateDic["FcStopCollectionSettingTemplate"] as ControlTemplate;

            this.ComponentStyle = Core.Helpers.ComponentViewStyle.FancyStyle;
            this.IsDoubleClickOpen = false;
            this.IsResize = false;
        }

        /// <summary>
        /// Same precondition as the start element: LogicDesign must contain the linked controller.
        /// </summary>
        public override ElementModel ExportProperties(ElementModel dataModel = null)
        {
            var model = new FcStopCollectionModel();

            base.ExportProperties(model);

            model.fatherGuid = LogicDesign.TotalInvItems.Where(x => x.Guid == RelevanceControllerGuid).First().Guid;

            return model;
        }

        /// <summary>
        /// Reads only fatherGuid back and emits one indented line with no trailing line break, e.g.
        /// gv.controllerabc.stopCol().
        /// </summary>
        public override List<ICodeResourceService> GetCodeResourceServices(ElementModel DataModel)
        {
            var model = new FcStopCollectionModel();

            model.fatherGuid = DataModel.GetProperty<string>("fatherGuid");
            var space = CodeSnippetSpaceStringHelper.tabSig;

            var list = new List<ICodeResourceService>();
            var codeResourceService = new PythonCodeResourceService(BlockType.Base);
            var gvController = "gv.controller" + model.fatherGuid;

            codeResourceService.SetCodeSnippet(new CodeSnippet(DataModel.Guid, space + $"{gvController}.stopCol()"));

            list.Add(codeResourceService);
            return list;
        }

    }
}
