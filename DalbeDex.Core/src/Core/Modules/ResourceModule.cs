/*
 * Loads string resources from JSON files and looks them up by path. The first LoadStrings call
 * keeps its object as the root. Later calls merge into it, and Changed fires after each load.
 */
using Newtonsoft.Json.Linq;
using NLua;
using DalbeDex.Core.Platforms;
using DalbeDex.Core.Reflection.Attributes;
using DalbeDex.Core.Utils;
using System;
using System.IO;

namespace DalbeDex.Core.Modules
{
    [PlatformModule]
    public class ResourceModule : PlatformModule
    {

        public ResourceModule(Platform platform) : base(platform)
        {

        }

        private JObject _root = null;

        public event EventHandler Changed;

        [PlatformFunction]
        public void LoadStrings(string fileName)
        {
            using (var file = new StreamReader(Platform.State.FullFileName(fileName)))
            {
                var newRoot = JObject.Parse(file.ReadToEnd());

                if (_root == null)
                    _root = newRoot;
                else
                    _root.Merge(newRoot, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });

                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        [PlatformFunction]
        public string GetString(string path)
        {
            // A missing root or token, or a null string value, gives an empty string.
            if (_root != null)
                return _root.SelectToken(path)?.Value<string>() ?? String.Empty;
            else
                return String.Empty;
        }

        /// <summary>
        /// Reads the path from the table's "path" entry. When nothing resolves, the path itself is
        /// returned, so the caller still has text to show; "&lt;path not set&gt;" is returned when
        /// the table gives no path.
        /// </summary>
        public string GetString(LuaTable settings)
        {
            var path = LuaHelper.GetString(settings, "path");
            if (String.IsNullOrEmpty(path))
                return "<path not set>";

            if (_root == null)
                return path;

            var token = _root.SelectToken(path);
            if (token == null)
                return path;

            return token.Value<string>();
        }

    }
}
