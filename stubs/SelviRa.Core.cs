// Stand-in for the SelviRa designer's core (SelviRa.Core, SelviRa.Interfaces), the host program that
// loads this plug-in and is not fetched: only the members that the plug-in and its example call.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Ioc;
using Prism.Regions;
using SelviRa.Core.Services;
using SelviRa.Model.ExportModel;
using SelviRa.Model.InnerModel;
using System;
using System.Collections.Generic;
using System.IO;

namespace SelviRa.Core
{
    /// <summary>The container that the host hands to each module's OnInitialized.</summary>
    public class HostContainer : IContainerProvider, IContainerRegistry
    {
        private readonly Dictionary<Type, object> instances = new Dictionary<Type, object>
        {
            [typeof(IRegionManager)] = new RegionManager(),
        };

        public T Resolve<T>()
        {
            return (T)instances[typeof(T)];
        }
    }
}

namespace SelviRa.Core.Helpers
{
    public enum ComponentViewStyle
    {
        FancyStyle,
        Style4,
        Single,
    }

    public static class CodeSnippetSpaceStringHelper
    {
        public const string tabSig = "    ";
    }

    public static class AssemblyHelper
    {
        /// <summary>The component file "name.json" shipped beside the assemblies, or empty when there is none.</summary>
        public static string GetAssemblyJson(string name)
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + ".json");
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }
    }

    public static class JsonHelper
    {
        public static T DeserializeObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }

    /// <summary>The designer's palette: top-level components, and those placed under a controller.</summary>
    public static class ComponentHelper
    {
        public static List<ComponentModel> Components { get; } = new List<ComponentModel>();

        public static List<ComponentModel> ControllerComponents { get; } = new List<ComponentModel>();
    }

    public static class ObjHelper
    {
        public static void SetProperty(object obj, string name, object value)
        {
            var property = obj.GetType().GetProperty(name);
            if (property == null || !property.CanWrite)
            {
                return;
            }
            property.SetValue(obj, value is JToken token ? token.ToObject(property.PropertyType) : value);
        }

        /// <summary>Reads a property, or on an ElementModel a key that may have been read back from JSON.</summary>
        public static T GetProperty<T>(object obj, string name)
        {
            var value = obj is ElementModel model ? model[name] : obj.GetType().GetProperty(name)?.GetValue(obj);
            if (value is JToken token)
            {
                return token.ToObject<T>();
            }
            return value == null ? default(T) : (T)value;
        }
    }
}

namespace SelviRa.Core.Services
{
    public enum BlockType
    {
        Base,
        business,
        Controller,
    }

    public class CodeSnippet
    {
        public CodeSnippet(string guid, string code)
        {
            Guid = guid;
            Code = code;
        }

        public string Guid { get; }

        public string Code { get; }
    }

    public class PythonCodeResourceService : SelviRa.Interfaces.ICodeResourceService
    {
        public PythonCodeResourceService(BlockType blockType)
        {
            BlockType = blockType;
        }

        public BlockType BlockType { get; }

        public CodeSnippet CodeSnippet { get; private set; }

        public void SetCodeSnippet(CodeSnippet codeSnippet)
        {
            CodeSnippet = codeSnippet;
        }
    }
}

namespace SelviRa.Interfaces
{
    public interface ICodeResourceService
    {
        SelviRa.Core.Services.CodeSnippet CodeSnippet { get; }
    }
}
