// Stand-in for the SelviRa designer's model library (SelviRa.Model), part of the host program that
// loads this plug-in and is not fetched: only the types and members that the plug-in and its example call.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SelviRa.Core.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelviRa.Model.ExportModel
{
    /// <summary>
    /// A block's exported settings: the properties of a subclass, or, on a model read back from
    /// the saved JSON, the keys that the JSON held.
    /// </summary>
    public class ElementModel
    {
        public string Guid { get; set; }

        [JsonExtensionData]
        private IDictionary<string, JToken> readBack = new Dictionary<string, JToken>();

        [JsonIgnore]
        public IEnumerable<string> Keys
        {
            get
            {
                return GetType().GetProperties()
                    .Where(x => x.GetIndexParameters().Length == 0 && !x.IsDefined(typeof(JsonIgnoreAttribute), true))
                    .Select(x => x.Name)
                    .Concat(readBack.Keys);
            }
        }

        public object this[string key]
        {
            get
            {
                var property = GetType().GetProperty(key);
                if (property != null && property.GetIndexParameters().Length == 0)
                {
                    return property.GetValue(this);
                }
                return readBack.TryGetValue(key, out var token) ? token : null;
            }
        }

        public T GetProperty<T>(string key)
        {
            return ObjHelper.GetProperty<T>(this, key);
        }
    }
}

namespace SelviRa.Model.InnerModel
{
    public enum CollectMode
    {
        FullCollect,
        COLLECT_BY_MSG,
        COLLECT_BY_SIGNAL,
        ListSignal = COLLECT_BY_SIGNAL,
    }

    public enum CollectTimeMode
    {
        END_CONDITION,
        CATCH_TIME_SPAN,
    }

    public enum DataCountMode
    {
        COUNT_BY_NUMBER,
        COUNT_BY_TIME,
    }

    public class MsgCollectInfo
    {
        public int id { get; set; }
        public string name { get; set; }
        public DataCountMode CountMode { get; set; }
        public int colCount { get; set; }
        public string Guid { get; set; } = System.Guid.NewGuid().ToString("N");
    }

    public class SignalCollectInfo
    {
        public int msgId { get; set; }
        public int signalPos { get; set; }
        public int signalLen { get; set; }
        public DataCountMode CountMode { get; set; }
        public int colCount { get; set; }
        public string Guid { get; set; } = System.Guid.NewGuid().ToString("N");
    }

    /// <summary>An entry of a component file: a block that the designer's palette offers.</summary>
    public class ComponentModel
    {
        public string Name { get; set; }

        /// <summary>The view model's assembly-qualified class name, which the designer creates.</summary>
        public string ClassName { get; set; }

        /// <summary>The controller that the block is placed under; empty for a top-level component.</summary>
        public string FatherController { get; set; }

        public string AssemblyName { get; set; }
    }
}

namespace SelviRa.Model.InnerModel.Assembly
{
    public class AssemblyModel
    {
        public List<SelviRa.Model.InnerModel.ComponentModel> Components { get; set; }
    }
}

namespace SelviRa.Model.InnerModel.TreeNode
{
    public class ComboBoxItemTreeNode
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string Description { get; set; }
        public bool IsInternal { get; set; }
    }
}

namespace SelviRa.Model.Enums
{
    public enum VariableType
    {
        Var,
        External,
    }
}

namespace SelviRa.Model.Attributes
{
    public enum CloneMode
    {
        Simple,
        Ignore,
        None,
    }

    /// <summary>Tells the designer how to copy a property when a block is cloned.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class CloneParameterAttribute : Attribute
    {
        public CloneParameterAttribute(CloneMode mode)
        {
            Mode = mode;
        }

        public CloneMode Mode { get; }
    }
}
