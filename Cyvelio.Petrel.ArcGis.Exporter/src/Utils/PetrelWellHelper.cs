/*
 * Collects the boreholes whose IsGood flag is set from the primary project's well tree, walking
 * nested collections depth-first so that each folder's boreholes come before those of its
 * subfolders.
 */
using System.Collections.Generic;
using Slb.Ocean.Core;
using Slb.Ocean.Petrel;
using Slb.Ocean.Petrel.DomainObject.Well;
using Slb.Ocean.Petrel.UI;

namespace Cyvelio.Petrel.ArcGis.Exporter.Utils
{
    public static class PetrelWellHelper
    {
        public static IEnumerable<Borehole> GetAllBoreholes()
        {
            var boreholes = new List<Borehole>();
            Traverse(WellRoot.Get(PetrelProject.PrimaryProject).BoreholeCollection, boreholes);
            return boreholes;
        }

        private static void Traverse(BoreholeCollection bhc, List<Borehole> bhs)
        {
            foreach (var v in bhc)
            {
                // Boreholes that fail IsGood are dropped, but subcollections are visited without
                // any check of their own.
                if (v.IsGood)
                    bhs.Add(v);
            }

            foreach (var bhc2 in bhc.BoreholeCollections)
            {
                Traverse(bhc2, bhs);
            }
        }
  
    }
}
