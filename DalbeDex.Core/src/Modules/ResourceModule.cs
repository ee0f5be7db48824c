/*
 * Keeps a merged tree of localised strings loaded from JSON files and looks them up by path for
 * scripts. Each LoadStrings call merges a file into the tree, with later files overriding earlier
 * values, and then raises Changed. GetString falls back to the path itself when no text is found.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLua;
using DalbeDex.Core;
using DalbeDex.Core.Luas;
using DalbeDex.Core.Utils;
using DalbeDex.Platforms;
using DalbeDex.Reflection.Attributes;
using DalbeDex.Utils;
using System;
using System.IO;
using System.Resources;

namespace DalbeDex.Modules
{
    [PlatformModule(13)]
    public class ResourceModule : PlatformModule
    {
        public event EventHandler Changed;

        private JObject _root;

        public ResourceModule(Platform platform) : base(platform)
        { }

        public ResourceModule() : this(null)
        { }

        [PlatformFunction(28)]
        public void LoadStrings(string fileName)
        {
            using (StreamReader reader = new StreamReader(Platform.Context.Folder.GetPath(fileName)))
            {
                JObject newRoot = JObject.Parse(reader.ReadToEnd());
                if (_root == null)
                {
                    _root = newRoot;
                }
                else
                {
                    // Merge combines objects key by key, with values from the new file winning;
                    // arrays are replaced whole rather than concatenated.
                    _root.Merge(newRoot, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
                }
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        [PlatformFunction(46)]
        public string GetString(string path)
        {
            // An empty path gives an empty string. No tree, no node or an empty value all return
            // the path, so "menu.missing" comes back as menu.missing.
            if (path.IsNullOrEmpty())
            {
                return string.Empty;
            }
            if (_root == null)
            {
                return path;
            }
            JToken node = _root.SelectToken(path);
            if (node == null)
            {
                return path;
            }
            var value = node.Value<string>();
            if (!value.IsNullOrEmpty())
            {
                return value;
            }
            return path;
        }

        public string GetString(LuaTableWrapper settings)
        {
            string path = settings.GetString("path");
            if (string.IsNullOrEmpty(path))
            {
                return $"<path not set>";
            }
            if (_root == null)
            {
                return path;
            }
            JToken node = _root.SelectToken(path);
            if (node == null)
            {
                return path;
            }
            // Unlike the string overload, an empty string value is returned as is, and a missing
            // "path" key yields the <path not set> marker.
            return node.Value<string>();
        }
    }
}
