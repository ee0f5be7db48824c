namespace DalbeDex.Luas
{
    /// <summary>
    /// The handle list of a platform module: the list of Luas/List.cs under the name the modules use.
    /// </summary>
    public class LuaHandleList : List
    {
    }
}
