namespace DalbeDex.Core.Services
{
    /// <summary>
    /// Data access
    /// </summary>
    public static partial class DataManager
    {
        /// <summary>
        /// Created lazily on first access to Local; the check-then-assign is not locked, so
        /// concurrent first calls may each build an instance.
        /// </summary>
        private static LocalManager _local;

        private static RemoteManager _remote;

        /// <summary>
        /// On local platform data access
        /// </summary>
        public static LocalManager Local
        {
            get
            {
                // Returns the cached manager, creating it only when none exists yet.
                return _local ?? (_local = new LocalManager());
            }
        }

        /// <summary>
        /// Remote(on server) platform data access
        /// </summary>
        public static RemoteManager Remote
        {
            get
            {
                // Same lazy pattern as Local; the constructor reads the first configured server.
                return _remote ?? (_remote = new RemoteManager());
            }
        }
    }
}
