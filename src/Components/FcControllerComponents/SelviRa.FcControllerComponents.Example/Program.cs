/*
 * Builds a sample flow-controller design in code and prints the Python its blocks generate. It
 * first registers and initializes the module against a host container. It then creates every block
 * listed by ComponentHelper through reflection and attaches each to one shared
 * LogicDesignViewModel. Next it ties the four collection blocks to the controller, links the start
 * block to the other three, and sets their properties by name through ObjHelper. Finally each
 * block's export is serialized to JSON and read back as an ElementModel, and the code snippets it
 * yields are written to the console.
 */
using Newtonsoft.Json;
using SelviRa.Core;
using SelviRa.Core.Helpers;
using SelviRa.Model.ExportModel;
using SelviRa.Model.InnerModel;
using SelviRa.Toolkit.ViewMdoels;
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace SelviRa.FcControllerComponents.Example
{
    /// <summary>
    /// Does the designer's part and no more: loads the module, creates its blocks, sets and links them
    /// as a user would in their settings, exports each, reads it back as a saved design and prints its Python.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            // The blocks load their templates through pack URIs, which need a running Application.
            new Application();

            var container = new HostContainer();
            var module = new FcControllerComponentsModule();
            module.RegisterTypes(container);
            module.OnInitialized(container);

            var design = new LogicDesignViewModel();
            // Keys are the block names, so two entries with the same Name make ToDictionary throw,
            // and any name looked up below that is missing throws KeyNotFoundException.
            var blocks = ComponentHelper.Components.Concat(ComponentHelper.ControllerComponents).ToDictionary(x => x.Name, x =>
            {
                // Passing true makes an unresolvable ClassName throw at once rather than return
                // null; the cast requires every listed type to derive from InvokableBase.
                var block = (InvokableBase)Activator.CreateInstance(Type.GetType(x.ClassName, true));
                block.DisplayName = x.Name;
                block.LogicDesign = design;
                design.TotalInvItems.Add(block);
                return block;
            });
            var controller = blocks["FcController"];
            var start = blocks["FcStartCollection"];
            var signals = blocks["FcSignalCollection"];
            var messages = blocks["FcMsgCollection"];
            var stop = blocks["FcStopCollection"];
            foreach (var block in new[] { start, signals, messages, stop })
            {
                block.RelevanceControllerGuid = controller.Guid;
            }
            foreach (var block in new[] { signals, messages, stop })
            {
                // Start gets three links, to signals, messages and stop, and none to itself or to
                // the controller.
                start.TargetGuidList.Add(new TargetLink { TargetGuid = block.Guid, DesignItem = start });
            }

            ObjHelper.SetProperty(controller, "IP", "127.0.0.1");
            ObjHelper.SetProperty(controller, "Port", 6000);
            ObjHelper.SetProperty(controller, "FcPort", 2);

            ObjHelper.SetProperty(start, "ColMode", CollectMode.COLLECT_BY_SIGNAL);
            var addSignal = ObjHelper.GetProperty<ICommand>(start, "AddColSignal");
            // Running the command twice leaves two signal entries, which the loop below fills in.
            addSignal.Execute(null);
            addSignal.Execute(null);
            var startSignals = ObjHelper.GetProperty<IList>(start, "SignalCollectInfoViewModels");
            for (var i = 0; i < startSignals.Count; i++)
            {
                // For i = 0 this gives MsgId 0x101 at bit 0, and for i = 1 it gives 0x102 at bit
                // 8, each 8 bits long.
                ObjHelper.SetProperty(startSignals[i], "MsgId", 0x101 + i);
                ObjHelper.SetProperty(startSignals[i], "SignalPos", 8 * i);
                ObjHelper.SetProperty(startSignals[i], "SignalLen", 8);
                ObjHelper.SetProperty(startSignals[i], "CountMode", DataCountMode.COUNT_BY_NUMBER);
                ObjHelper.SetProperty(startSignals[i], "ColCount", 100);
            }

            // Index 1 requires the signal block to already hold at least two entries.
            ObjHelper.SetProperty(ObjHelper.GetProperty<IList>(signals, "SigCollectInfoViewModels")[1], "Selected", true);
            ObjHelper.SetProperty(signals, "VariableGuid", Guid.NewGuid().ToString("N"));
            ObjHelper.SetProperty(messages, "AllMsg", true);
            ObjHelper.SetProperty(messages, "VariableGuid", Guid.NewGuid().ToString("N"));

            foreach (var block in new[] { controller, start, signals, messages, stop })
            {
                // The export goes through JSON and back, so code generation gets an ElementModel
                // built the same way as one read from a saved design.
                var saved = JsonConvert.SerializeObject(block.ExportProperties());
                Console.WriteLine("# " + block.DisplayName + ": " + saved);
                foreach (var service in block.GetCodeResourceServices(JsonConvert.DeserializeObject<ElementModel>(saved)))
                {
                    Console.WriteLine(service.CodeSnippet.Code.TrimEnd());
                }
            }
        }
    }
}
