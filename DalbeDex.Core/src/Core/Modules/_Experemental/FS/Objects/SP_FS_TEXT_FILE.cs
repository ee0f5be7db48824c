using System.IO;
using System.Text;
using DalbeDex.Core.Modules._Experemental.Common.Args;
using DalbeDex.Core.Modules._Experemental.FS.Args;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;

namespace DalbeDex.Core.Modules._Experemental.FS.Objects {
    /// <summary>
    /// Text file object reading and writing through a lazily created reader and writer in the
    /// chosen encoding.
    /// </summary>
    public class SP_FS_TEXT_FILE : SPFSFile {
        private const int ENCODING_UTF8 = SPFSModule.TEXT_ENCODING_UTF8;
        private const int ENCODING_ASCII = SPFSModule.TEXT_ENCODING_ASCII;
        private const int SEEK_BEGIN = SPFSModule.SEEK_ORIGIN_BEGIN;
        private const int SEEK_END = SPFSModule.SEEK_ORIGIN_END;

        private readonly SP_ObjectProperty<int> _encoding;
        private StreamReader _streamReader;
        private StreamWriter _streamWriter;
        private Encoding _textEncoding;

        public SP_FS_TEXT_FILE(SP_Factory factory)
            : base(factory) {
            // Defaults to ASCII; the property handler keeps the cached encoding in step.
            _encoding = RegisterProperty<int>("Encoding", ENCODING_ASCII);
            _encoding.ValueChanged += (senders, args) => OnEncodingChanged();

            OnEncodingChanged();
        }

        /// <summary>
        /// Unknown encoding codes fall back to ASCII.
        /// </summary>
        protected virtual void OnEncodingChanged() {
            switch(_encoding.Value) {
                case ENCODING_UTF8: { _textEncoding = System.Text.Encoding.UTF8; break; }
                case ENCODING_ASCII: { _textEncoding = System.Text.Encoding.ASCII; break; }
                // A reader or writer already created keeps the encoding it was built with.
                default: { _textEncoding = System.Text.Encoding.ASCII; break; }
            }
        }

        public override void Dispose() {
            // Closing drops the reader and the writer (BeforeClose).
            CloseFile();
            base.Dispose();
        }

        /// <summary>
        /// Origin defaults to current position; unknown origin codes also mean current.
        /// </summary>
        public void Seek(SPFSSeekArgs args) {
            var origin = SeekOrigin.Current;
            if(args.Origin != null) {
                switch(args.Origin.Value) {
                    case SEEK_BEGIN: { origin = SeekOrigin.Begin; break; }
                    case SEEK_END: { origin = SeekOrigin.End; break; }
                }
            }

            // Offset is in characters, one byte each: ASCII has no other, and UTF8 stores its
            // ASCII range so too.
            var offset = args.Offset == null ? 0 : args.Offset.Value;
            // Text the writer holds goes out at the old position, and the reader's buffer is
            // dropped, so the next read starts at the new one.
            _streamWriter?.Flush();
            _streamReader?.DiscardBufferedData();
            Stream.Seek(offset, origin);
        }

        /// <summary>
        /// The writer's text goes to the file before it closes. Reader and writer are dropped
        /// without closing the stream, so a reopened file gets new ones over its new stream.
        /// </summary>
        protected override void BeforeClose(FileStream file) {
            if(_streamWriter != null) _streamWriter.Flush();
            _streamWriter = null;
            _streamReader = null;
        }

        public string ReadLine() => GetReader().ReadLine();
        public string ReadToEnd() => GetReader().ReadToEnd();

        public void Write(SPFSTextWriteArgs args) => GetWriter().Write(args.Value);
        public void WriteLine(SPFSTextWriteArgs args) => GetWriter().WriteLine(args.Value);

        /// <summary>
        /// Created once and reused; later encoding changes do not affect it.
        /// </summary>
        public StreamReader GetReader() {
            if(_streamReader == null) _streamReader = new StreamReader(Stream, _textEncoding);
            return _streamReader;
        }

        public StreamWriter GetWriter() {
            if(_streamWriter == null) _streamWriter = new StreamWriter(Stream, _textEncoding);
            return _streamWriter;
        }

        public SP_ObjectProperty<int> Encoding => _encoding;
    }
}
