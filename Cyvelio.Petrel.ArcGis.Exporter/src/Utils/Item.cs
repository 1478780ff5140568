/*
 * Holds an exported object's path, name, droid text and domain object; the comparer treats two
 * items as equal when their droid strings match, so hash-based sets and Distinct keep one item per
 * droid.
 */
using Slb.Ocean.Core;
using System.Collections.Generic;

namespace Cyvelio.Petrel.ArcGis.Exporter.Utils
{
    public class Item
    {
        public string path;
        public string name;
        public string droid;
        public IIdentifiable domainObject;
        public Item(string path_, string name_, Droid droid_, IIdentifiable domainObject_)
        {
            path = path_;
            name = name_;
            droid = droid_.ToString();
            domainObject = domainObject_;
        }
    }
    internal class ItemEqualityComparer : IEqualityComparer<Item>
    {
        public bool Equals(Item x, Item y)
        {
            return x.droid == y.droid;
        }
        public int GetHashCode(Item obj)
        {
            return obj.droid.GetHashCode();
        }
    }
}
