/*
 * View model for a controller element with IP, Port and FcPort settings. Its view and settings
 * templates come from a resource dictionary loaded once and shared by every instance. The three
 * settings are exposed to bindings and by name, copied into an FcControllerModel on export, and
 * turned back from stored element data into one Python line that constructs the controller.
 */
using SelviRa.Toolkit.ViewMdoels;
using System.Collections.Generic;
using System;
using System.Windows;
using System.Windows.Controls;
using SelviRa.Model.Enums;
using SelviRa.Model.InnerModel.TreeNode;
using Newtonsoft.Json;
using SelviRa.Core.Helpers;
using SelviRa.Core.Services;
using SelviRa.Interfaces;
using SelviRa.Model.ExportModel;
using SelviRa.FcControllerComponents.Models.ExportModel;

namespace SelviRa.FcControllerComponents.ViewModels
{
    class FcController : ControllerBase
    {
        private const string TemplateUri = "pack://application:,,,/SelviRa.FcControllerComponents;component/Resource/Styles/FcControllerComponentsStyles.xaml";
        private static ResourceDictionary templateDic;

        /// <summary>
        /// Runs once before the first instance, so every FcController reads templates from the same
        /// dictionary instead of reloading the XAML.
        /// </summary>
        static FcController()
        {
            templateDic = new ResourceDictionary()
            {
                Source = new Uri(TemplateUri),
            };
        }

        public FcController()
        {
            // The "as" casts give null when a resource is not a ControlTemplate.
            ViewTemplate = templateDic["FcControllerViewTemplate"] as ControlTemplate;
            SettingTemplate = templateDic["FcControllerSettingTemplate"] as ControlTemplate;
            Width = 100;
            Height = 125;

            IsResize = false;
        }

        /// <summary>
        /// Defaults apply until a binding or caller sets new values; FcPort starts at 0.
        /// </summary>
        private string _IP = "127.0.0.1";
        public string IP
        {
            get
            {
                return _IP;
            }
            set
            {
                SetProperty(ref _IP, value);
            }
        }
        private int _Port = 6000;
        public int Port
        {
            get
            {
                return _Port;
            }
            set
            {
                SetProperty(ref _Port, value);
            }
        }

        private int _FcPort;
        public int FcPort
        {
            get
            {
                return _FcPort;
            }
            set
            {
                SetProperty(ref _FcPort, value);
            }
        }

        /// <summary>
        /// Any name other than the three settings returns null.
        /// </summary>
        public override object GetAttribute(string AttributeName)
        {
            switch (AttributeName)
            {
                case "FcPort":
                    return FcPort;
                case "Port":
                    return Port;
                case "IP":
                    return IP;
                default:
                    return null;
            }
        }
        /// <summary>
        /// The dataModel argument is ignored; a fresh FcControllerModel receives the base fields
        /// first, then the three settings.
        /// </summary>
        public override ElementModel ExportProperties(ElementModel dataModel = null)
        {
            var result = new FcControllerModel();
            base.ExportProperties(result);

            result.FcPort = FcPort;
            result.IP = IP;
            result.Port = Port;

            return result;
        }

        public override List<ICodeResourceService> GetCodeResourceServices(ElementModel DataModel)
        {
            var exportModel = new FcControllerModel();

            // Every stored key is copied generically first; the typed reads below then overwrite
            // the three settings with their int and string values.
            foreach (var key in DataModel.Keys)
            {
                ObjHelper.SetProperty(exportModel, key, DataModel[key]);
            }
            exportModel.FcPort = ObjHelper.GetProperty<int>(DataModel, "FcPort");
            exportModel.IP = ObjHelper.GetProperty<string>(DataModel, "IP");
            exportModel.Port = ObjHelper.GetProperty<int>(DataModel, "Port");

            var result = new List<ICodeResourceService>();
            var ctrlCode = new PythonCodeResourceService(BlockType.Controller);
            ctrlCode.SetCodeSnippet(new CodeSnippet(DataModel.Guid, CodeSnippetSpaceStringHelper.tabSig
                + $"gv.controller{DataModel.Guid} = FcController('{exportModel.IP}', {exportModel.Port}, {exportModel.FcPort})"));
            result.Add(ctrlCode);

            return result;
        }
    }
}
