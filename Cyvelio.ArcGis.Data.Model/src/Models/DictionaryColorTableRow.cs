namespace Cyvelio.ArcGis.Data.Model.Models
{
    /// <summary>
    /// Describes a row in the DictionaryColorTable table.
    /// </summary>
    /// <remarks>
    /// This class is generated. Do not make modifications!
    /// </remarks>
    public sealed class DictionaryColorTableRow : TableRow
    {
        public string CodeName;
        public int CodeValue;
        /// <summary>
        /// Description and Comments are properties here, while the other columns are fields. Both
        /// forms are picked up by Newtonsoft.Json.
        /// </summary>
        [LengthAttr(4096)]
        public string Description { get; set; }
        [LengthAttr(4096)]
        public string Comments { get; set; }
        public string BackgroundColor;
        public string Parent;
        public string PatternName;
        public string LineColor;
    }
}
