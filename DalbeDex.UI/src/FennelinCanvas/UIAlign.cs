namespace DalbeDex.UI.FennelinCanvas
{
    /// <summary>
    /// Align values of the settings tables (the ALIGN_* constants of the UI module).
    /// </summary>
    public enum UIAlign
    {
        Left = 1,
        Right = 2,
        Center = 4,
        Top = 8,
        Bottom = 16
    }

    /// <summary>
    /// Stretch values of an image (the STRETCH_* constants of the UI module).
    /// </summary>
    public enum ImageStretch
    {
        None = 0,
        Uniform = 1,
        Fill = 2
    }
}
