namespace DalbeDex.Core.Modules._Experemental.Connections.Objects
{
    /// <summary>
    /// One connection found by Search.
    /// </summary>
    public class SPConnInfo
    {
    }

    /// <summary>
    /// A serial port found by Search.
    /// </summary>
    public class SPUartInfo : SPConnInfo
    {
        public string Port { get; set; }
    }
}
