namespace DalbeDex.Core.DataContexts
{
    /// <summary>
    /// An item shown with an icon and a name.
    /// </summary>
    public interface IIconNameContext
    {
        ImageContext Icon { get; }
        string Name { get; }
    }
}
