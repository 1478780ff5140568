using System;

namespace Cyvelio.ArcGis.Data.Model.Models
{
    /// <summary>
    /// Gives the maximum length of a text column.
    /// </summary>
    public class LengthAttr : Attribute
    {
        /// <summary>
        /// The maximum length
        /// </summary>
        public int length;

        /// <summary>
        /// Constructs the attribute
        /// </summary>
        /// <param name="length">The maximum length</param>
        public LengthAttr(int length)
        {
            // The value is kept as given; the attribute does not check or enforce it against
            // column contents.
            this.length = length;
        }
    }
}
