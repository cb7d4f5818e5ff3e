/*
 * Registers the components described by the "FcControllerAssembly" JSON into the shared
 * ComponentHelper lists when the Prism module is initialized. Each component is tagged with the
 * assembly name, then sorted by whether it has a FatherController. RegisterTypes adds nothing to
 * the container.
 */
using SelviRa.Core.Helpers;
using SelviRa.FcControllerComponents.ViewModels;
using SelviRa.Model.InnerModel;
using SelviRa.Model.InnerModel.Assembly;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

namespace SelviRa.FcControllerComponents
{
    [Module(ModuleName = "FcControllerComponentsModule")]
    public class FcControllerComponentsModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
            var regionManager = containerProvider.Resolve<IRegionManager>();

            string assemblyName = "FcControllerAssembly";
            var str = AssemblyHelper.GetAssemblyJson(assemblyName);
            // A null or empty JSON string skips loading, so neither list gains entries.
            if(!string.IsNullOrEmpty(str))
            {
                var assemblyModel = JsonHelper.DeserializeObject<AssemblyModel>(str);
                foreach(var item in assemblyModel.Components)
                {
                    // Set before sorting so entries in both lists carry their source assembly.
                    item.AssemblyName = assemblyName;
                    // No FatherController means a standalone component; any value places it among
                    // controller components.
                    if(string.IsNullOrEmpty(item.FatherController))
                    {
                        ComponentHelper.Components.Add(item);
                    }
                    else
                    {
                        ComponentHelper.ControllerComponents.Add(item);
                    }
                }
            }
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {

        }
    }
}
