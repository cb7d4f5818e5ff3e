/*
 * Wraps a SignalCollectInfo so a view can bind to and edit its message id, signal position and
 * length, count mode and column count, along with a selection flag. Each model-backed property
 * reads and writes the matching model member directly. A change notification is raised only when
 * the new value differs from the current one.
 */
using SelviRa.Model.InnerModel;
using Prism.Mvvm;


namespace SelviRa.FcControllerComponents.ViewModels
{
    class SigCollectInfoSelectViewModel : BindableBase
    {
        /// <summary>
        /// Starts as a fresh instance, so the parameterless constructor still gives the properties
        /// a model to read and write. The other constructor replaces it with the caller's model.
        /// </summary>
        public SignalCollectInfo model = new SignalCollectInfo();
        public SigCollectInfoSelectViewModel(SignalCollectInfo model)
        {
            this.model = model;
        }

        public SigCollectInfoSelectViewModel() { }

        public int MsgId
        {
            get { return model.msgId; }
            set
            {
                // Returning early on an equal value keeps bound views from getting notifications
                // that change nothing.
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


        /// <summary>
        /// Kept only in the view model and not in SignalCollectInfo, so selection starts false for
        /// every new wrapper.
        /// </summary>
        private bool selected;
        public bool Selected
        {
            get { return selected; }
            set
            {
                if (selected == value) return;
                selected = value;
                RaisePropertyChanged("Selected");
            }
        }

    }
}
