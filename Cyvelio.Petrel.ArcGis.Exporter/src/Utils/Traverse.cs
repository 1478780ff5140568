/*
 * Builds a flat list of Item records by walking the primary Petrel project's folders and its
 * seismic tree. The traverse methods recurse with a path string that grows by one collection name
 * per level, and each appends to the one list passed down. Item order follows call order, with
 * subfolders visited before a folder's own items. traverse runs the project walk and then the
 * seismic walk from an empty root path and de-duplicates the result; TraverseWells builds its own
 * list from all boreholes; filter picks items by runtime type.
 */
using Slb.Ocean.Core;
using Slb.Ocean.Petrel;
using Slb.Ocean.Petrel.DomainObject;
using Slb.Ocean.Petrel.DomainObject.Seismic;
using Slb.Ocean.Petrel.DomainObject.Shapes;
using Slb.Ocean.Petrel.DomainObject.Well;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cyvelio.Petrel.ArcGis.Exporter.Utils
{
    /// <summary>
    /// Walks the project and seismic trees and collects Items into a caller-owned list.
    /// </summary>
    public class Traverse
    {
        /// <summary>
        /// Each point set becomes one Item with the path unchanged and a name of parentName, a
        /// slash and the set's name. With the empty parentName used at the project root, the name
        /// starts with a slash, e.g. "/A". Items are appended in enumeration order, and nothing is
        /// returned.
        /// </summary>
        public static void Add(IEnumerable<PointSet> pointSets, string path, string parentName, List<Item> items)
        {
            foreach (PointSet p in pointSets)
            {
                Item item = new Item(path, parentName + "/" + p.Name, p.Droid, p);
                items.Add(item);
            }
        }
        /// <summary>
        /// Same pattern as the point set overload. All four Add overloads build names the same way,
        /// so a change to naming has to be made in each of them.
        /// </summary>
        public static void Add(IEnumerable<PolylineSet> polylineSets, string path, string parentName, List<Item> items)
        {
            foreach (PolylineSet p in polylineSets)
            {
                Item item = new Item(path, parentName + "/" + p.Name, p.Droid, p);
                items.Add(item);
            }
        }

        public static void Add(IEnumerable<RegularHeightFieldSurface> regularHeightFieldSurfaces, string path, string parentName, List<Item> items)
        {
            foreach (RegularHeightFieldSurface r in regularHeightFieldSurfaces)
            {
                Item item = new Item(path, parentName + "/" + r.Name, r.Droid, r);
                items.Add(item);
            }
        }
        public static void Add(IEnumerable<GeopolygonSet> geopolygonSets, string path, string parentName, List<Item> items)
        {
            foreach (GeopolygonSet p in geopolygonSets)
            {
                Item item = new Item(path, parentName + "/" + p.Name, p.Droid, p);
                items.Add(item);
            }
        }
        /// <summary>
        /// Lines directly in this collection keep the incoming path and take this collection's name
        /// as their prefix. For example, path "/P/S", collection "C" and line "L" give path "/P/S"
        /// and name "C/L".
        /// </summary>
        public static void traverseSeismicLine2DCollection(SeismicLine2DCollection seismicLine2DCollection, string path, List<Item> items)
        {
            foreach (var seismicLine in seismicLine2DCollection)
            {
                Item item = new Item(path, seismicLine2DCollection.Name + "/" + seismicLine.Name, seismicLine.Droid, seismicLine);
                items.Add(item);
            }

            // Each nested 2D collection gets this collection's name appended to its path.
            foreach (var seismicLine2DCollection_ in seismicLine2DCollection.SeismicLine2DCollections)
            {
                // For example, path "/P" and collection "C" give the child "/P/C", and the child
                // then names its own lines "Child/L".
                string path_ = path + "/" + seismicLine2DCollection.Name;
                traverseSeismicLine2DCollection(seismicLine2DCollection_, path_, items);
            }
        }
        /// <summary>
        /// Cubes keep the incoming path while nested collections get this collection's name
        /// appended.
        /// </summary>
        public static void traverseSeismicCollection(SeismicCollection seismicCollection, string path, List<Item> items)
        {
            // path_ is shared by nested seismic collections and by 2D line collections, so both
            // see this collection's name in their path.
            string path_ = path + "/" + seismicCollection.Name;
            foreach (var seismicCollection__ in seismicCollection.SeismicCollections)
                traverseSeismicCollection(seismicCollection__, path_, items);

            foreach (var seismicCube in seismicCollection.SeismicCubes)
            {
                // For example, path "/P", collection "C" and cube "K" give path "/P" and name
                // "C/K".
                Item item = new Item(path, seismicCollection.Name + "/" + seismicCube.Name, seismicCube.Droid, seismicCube);
                items.Add(item);
            }
            foreach (var seismicLine2DCollection in seismicCollection.SeismicLine2DCollections)
            {
                traverseSeismicLine2DCollection(seismicLine2DCollection, path_, items);
            }
        }
        public static void traverseSurveyCollection(SurveyCollection surveyCollection, string path, List<Item> items)
        {
            // path is reassigned first, so every child call and every item added below includes
            // this survey collection's name.
            path += "/" + surveyCollection.Name;
            foreach (SurveyCollection surveyCollection_ in surveyCollection.SurveyCollections)
            {
                traverseSurveyCollection(surveyCollection_, path, items);
            }
            foreach (SeismicCollection seismicCollection in surveyCollection.SeismicCollections)
            {
                traverseSeismicCollection(seismicCollection, path, items);
            }
            // Point and polyline sets here use the extended path and take the survey collection's
            // name as their prefix.
            Add(surveyCollection.PointSets, path, surveyCollection.Name, items);
            Add(surveyCollection.PolylineSets, path, surveyCollection.Name, items);
        }
        public static void traverseCollection(Collection collection, string path, List<Item> items)
        {
            // Starting from "" with collection "F", path becomes "/F", and a nested collection "G"
            // then gets "/F/G".
            path += "/" + collection.Name;
            foreach (Collection collection_ in collection.Collections)
            {
                traverseCollection(collection_, path, items);
            }
            Add(collection.PointSets, path, collection.Name, items);
            Add(collection.PolylineSets, path, collection.Name, items);
            // Surfaces and polygon sets here put their own name into the path, unlike point and
            // polyline sets.
            foreach (RegularHeightFieldSurface r in collection.RegularHeightFieldSurfaces)
            {
                // For example, path "/F" and surface "S" give path "/F/S" and name "F/S".
                Item item = new Item(path + "/" + r.Name, collection.Name + "/" + r.Name, r.Droid, r);
                items.Add(item);
            }
            foreach (var geoPolygonSet in collection.GetGeopolygonSets())
            {
                Item item = new Item(path + "/" + geoPolygonSet.Name, collection.Name + "/" + geoPolygonSet.Name, geoPolygonSet.Droid, geoPolygonSet);
                items.Add(item);
            }
        }
       
        public static void traverseInterpretationCollection(InterpretationCollection interpretationCollection, string path, List<Item> items)
        {
            // Nested collections and interpretation collections are visited before this folder's
            // own items, so their items come earlier in the list.
            path += "/" + interpretationCollection.Name;
            foreach (var collection in interpretationCollection.Collections)
            {
                traverseCollection(collection, path, items);
            }
            foreach (var interpretationCollection_ in interpretationCollection.InterpretationCollections)
                traverseInterpretationCollection(interpretationCollection_, path, items);

            #region Add horizons
            Add(interpretationCollection.PointSets, path, interpretationCollection.Name, items);
            Add(interpretationCollection.PolylineSets, path, interpretationCollection.Name, items);
            // Surfaces in interpretation folders keep the folder path without their own name.
            foreach (RegularHeightFieldSurface r in interpretationCollection.RegularHeightFieldSurfaces)
            {
                Item item = new Item(path, interpretationCollection.Name + "/" + r.Name, r.Droid, r);
                items.Add(item);
            }
            // Add ("normal" and "Para" ) horizon interpretations
            foreach (var horizonInterpretation in interpretationCollection.HorizonInterpretations)
            {
                // Only the 2D and 3D parts are added, each named horizon/part; the horizon
                // interpretation itself gets no Item.
                foreach (var horizonInterpretation2D in horizonInterpretation.HorizonInterpretation2Ds)
                {
                    string name = horizonInterpretation.Name + "/" + horizonInterpretation2D.Name;
                    Item item = new Item(path, name, horizonInterpretation2D.Droid, horizonInterpretation2D);
                    items.Add(item);
                }

                foreach (var horizonInterpretation3D in horizonInterpretation.HorizonInterpretation3Ds)
                {
                    string name = horizonInterpretation.Name + "/" + horizonInterpretation3D.Name;
                    Item item = new Item(path, name, horizonInterpretation3D.Droid, horizonInterpretation3D);
                    items.Add(item);
                }
            }
            #endregion
        }
        public static void traverseSeismicProject(SeismicProject seismicProject, string path, List<Item> items)
        {
            // The seismic project's name becomes the first path segment, under which
            // interpretation, seismic and survey collections are walked in that order.
            path += "/" + seismicProject.Name;
            foreach (var interpretationCollection in seismicProject.InterpretationCollections)
            {
                traverseInterpretationCollection(interpretationCollection, path, items);
            }
            foreach (var seismicCollection in seismicProject.SeismicCollections)
            {
                traverseSeismicCollection(seismicCollection, path, items);
            }
            foreach (var surveyCollection in seismicProject.SurveyCollections)
            {
                traverseSurveyCollection(surveyCollection, path, items);
            }
        }

        public static void traverseSeismicProject(string path, List<Item> items)
        {
            // Starts from the seismic project of the primary project, using the caller's path as
            // the root.
            traverseSeismicProject(SeismicRoot.Get(PetrelProject.PrimaryProject).SeismicProject, path, items);
        }

        public static void traverseProject(string path, List<Item> items)
        {
            // project and PetrelProject.PrimaryProject refer to the same primary project in this
            // method.
            Project project = PetrelProject.PrimaryProject;

            #region PolylineSets
            {
                // Root objects of each type are added with an empty parent name, so their names
                // begin with "/".
                IEnumerable<PolylineSet> polylineSets = ProjectGenericHelper.GetRootDomainObjects<PolylineSet>();
                Add(polylineSets, path, "", items);
            }

            #endregion
            #region surfaces/horizons
            {
                IEnumerable<RegularHeightFieldSurface> regularHeightFieldSurfaces = ProjectGenericHelper.GetRootDomainObjects<RegularHeightFieldSurface>();
                Add(regularHeightFieldSurfaces, path, "", items);
            }
            #endregion
            #region polygonSets
            {
                IEnumerable<GeopolygonSet> geopolygonSets = ProjectGenericHelper.GetRootDomainObjects<GeopolygonSet>();
                Add(geopolygonSets, path, "", items);
            }
            #endregion
            // Each top-level collection starts from the incoming path, which traverse passes as
            // "".
            foreach (Collection child_collection in PetrelProject.PrimaryProject.Collections)
            {
                traverseCollection(child_collection, path, items);
            }
            foreach (var interpretationCollection in ProjectGenericHelper.GetRootDomainObjects<InterpretationCollection>())
            {
                traverseInterpretationCollection(interpretationCollection, path, items);
            }
            #region points
            // Objects are gathered here through two routes, the root-object helper and the
            // project's own lists. An object reached by both is appended twice, and the Distinct
            // step in traverse is where such repeats are removed.
            Add(project.PointSets, path, "", items);
            #endregion
            #region polyline


            Add(project.PolylineSets, path, "", items);

            #endregion
            #region surfaces/horizons
            // Root surfaces are named without a parent prefix or slash.
            foreach (RegularHeightFieldSurface r in project.RegularHeightFieldSurfaces)
            {
                // These names have no slash, while surfaces added from the root-object list above
                // are named "/S".
                Item item = new Item(path, r.Name, r.Droid, r);
                items.Add(item);
            }
            #endregion
        }
        /// <summary>
        /// Wells use folder paths from the parent chain rather than a path built during traversal.
        /// </summary>
        public static List<Item> TraverseWells()
        {
            // Unlike the traverse methods, this creates and returns its own list instead of
            // appending to one supplied by the caller.
            List<Item> items = new List<Item>();

            #region Wells
            foreach (var borehole in PetrelWellHelper.GetAllBoreholes())
            {
                // The helper's folder info takes the place of the path argument, and the name is
                // the bare borehole name.
                items.Add(new Item(ProjectGenericHelper.GetFolderInfo(borehole), borehole.Name, borehole.Droid, borehole));
            }
            #endregion
            return items;
        }
        /// <summary>
        /// Collects project and seismic items, then drops duplicates by Droid, keeping the first
        /// seen.
        /// </summary>
        public static List<Item> traverse()
        {
            List<Item> items = new List<Item>();
            // The order matters: project items come before seismic items, so when the first
            // occurrence of a repeated object is kept, it keeps its project-tree path and name.
            traverseProject("", items);
            traverseSeismicProject("", items);
            return items.Distinct(new ItemEqualityComparer()).ToList();
        }

        /// <summary>
        /// Matches the exact type or its direct base type only; deeper subclasses are not included.
        /// </summary>
        public static List<Item> filter(List<Item> allItems, System.Type type)
        {
            List<Item> items = new List<Item>();

            foreach (Item item in allItems)
            {
                 
                // GetType returns a concrete class, so passing an interface type never matches. A
                // null domainObject throws here.
                if (item.domainObject.GetType() == type)
                {
                    items.Add(item);
                }
                else if (item.domainObject.GetType().BaseType == type)
                {
                    items.Add(item);
                }
            }
            // The result is a new list in the same order as allItems; allItems itself is not
            // changed.
            return items;
        }
    }
}
