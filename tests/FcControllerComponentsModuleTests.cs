/*
 * Checks that initializing the module with a host container fills the designer's static palette:
 * one top-level controller entry, then four blocks under it in order, all naming the same
 * assembly.
 */
using SelviRa.Core;
using SelviRa.Core.Helpers;
using System.Linq;
using Xunit;

namespace SelviRa.FcControllerComponents.Tests
{
    public class FcControllerComponentsModuleTests
    {
        [Fact]
        public void OnInitializedPutsTheControllerAndItsBlocksOnThePalette()
        {
            new FcControllerComponentsModule().OnInitialized(new HostContainer());

            // The palette lists are static and compared as exact sequences, so this passes only if
            // nothing else filled them first.
            Assert.Equal(new[] { "FcController" }, ComponentHelper.Components.Select(x => x.Name));
            Assert.Equal(new[] { "FcStartCollection", "FcStopCollection", "FcMsgCollection", "FcSignalCollection" },
                ComponentHelper.ControllerComponents.Select(x => x.Name));
            Assert.All(ComponentHelper.Components.Concat(ComponentHelper.ControllerComponents),
                x => Assert.Equal("FcControllerAssembly", x.AssemblyName));
        }
    }
}
