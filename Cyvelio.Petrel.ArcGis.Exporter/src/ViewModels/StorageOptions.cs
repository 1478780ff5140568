namespace Cyvelio.Petrel.ArcGis.Exporter.ViewModels
{
    /// <summary>
    /// Whether export writes new output, appends to existing output, or builds the output path from a
    /// directory and a name.
    /// </summary>
    public enum StorageOptions
    {
        New,
        Append,
        Combined,
    }
}
