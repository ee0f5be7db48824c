namespace DalbeDex.Core.Platforms.Attributes
{
    /// <summary>
    /// How a script passes a function's arguments: plain values, an object handle and a table,
    /// or one table.
    /// </summary>
    public enum PlatformFunctionType
    {
        Custom,
        ObjProp,
        Props
    }
}
