/*
 * Keeps a file's content as an in-memory JSON object that is parsed when the file opens and
 * written back whole on close, but only if Set changed it. Get reads a scalar by JSON path, and
 * Set walks a dotted path, creating objects as needed.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using NLog;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;

namespace DalbeDex.Core.Modules._Experemental.FS.Objects {
    public class SP_FS_JSON_FILE : SPFSFile {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private JObject _json;
        private bool _changed;

        public SP_FS_JSON_FILE(SP_Factory factory)
            : base(factory) {
            _json = new JObject();
            _changed = false;
        }

        protected override void AfterOpen(FileStream file) {
            _changed = false;

            try {
                var reader = new StreamReader(file);
                _json = JObject.Parse(reader.ReadToEnd());
            }
            catch(Exception err) {
                logger.Error(err);
                _json = new JObject();
            }
        }

        protected override void BeforeClose(FileStream file) {
            if(!_changed) return;

            file.Close();
            File.WriteAllText(_dialogFileName ?? Factory.SPFSModule.GetFullPath(Name.Value), _json.ToString());
        }

        /// <summary>
        /// Objects, arrays and missing paths all give null.
        /// </summary>
        public object Get(string path) => (_json.SelectToken(path) as JValue)?.Value;
        public void Set(string path, object value) {
            var parts = path.Split('.');
            var json = _json;

            for(var i = 0; i < parts.Length; i++) {
                if(i == parts.Length-1) { json[parts[i]] = new JValue(value); continue; }
                if(json[parts[i]] is JObject) { json = (JObject)json[parts[i]]; continue; }

                // A non-object in the way is replaced: "a.b" on {"a":1} turns a into {"b":value}.
                var buffer = new JObject();
                json[parts[i]] = buffer;
                json = buffer;
            }

            _changed = true;
        }
    }
}
