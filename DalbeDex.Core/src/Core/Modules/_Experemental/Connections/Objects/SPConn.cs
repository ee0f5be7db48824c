using System;
using System.Threading.Tasks;
using NLog;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Streams.Objects;

namespace DalbeDex.Core.Modules._Experemental.Connections.Objects
{
    /// <summary>
    /// A stream over a connection that is opened, closed and searched for.
    /// </summary>
    public abstract class SPConn : SPStream
    {
        #region Объявления

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        #endregion

        #region Конструктор

        public SPConn(SP_Factory factory) : base(factory)
        {
        }

        #endregion

        #region Методы

        /// <summary>
        /// Opens the connection; the properties in info, when given, are applied first.
        /// </summary>
        public void Connect(SP_PropertyList info)
        {
            ConnectInternal(info);
        }

        public void Disconnect()
        {
            DisconnectInternal();
        }

        /// <summary>
        /// Lists the connections that can be opened. The search runs in the background, because
        /// it may wait for the script (a device's validator); a failure goes to the log.
        /// </summary>
        public void Search(Action<SPConnInfo[]> callback)
        {
            Task.Run(() =>
            {
                try
                {
                    SearchInternal(callback);
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                    Factory.Platform.LogError(ex.Message ?? "");
                }
            });
        }

        protected abstract void ConnectInternal(SP_PropertyList info);

        protected abstract void DisconnectInternal();

        protected abstract void SearchInternal(Action<SPConnInfo[]> callback);

        #endregion
    }
}
