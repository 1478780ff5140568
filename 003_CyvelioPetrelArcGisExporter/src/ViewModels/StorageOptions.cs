namespace Cyvelio.Petrel.ArcGis.Exporter.ViewModels
{
    /// <summary>
    /// Whether export writes new output or appends to existing output.
    /// </summary>
    public enum StorageOptions
    {
        New,
        Append,
    }
}
