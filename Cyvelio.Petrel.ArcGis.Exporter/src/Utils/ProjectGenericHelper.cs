/*
 * Reads project-level information: objects of a given type in the Input tree, the slash-separated
 * folder path of a domain object, and the project file name. GetFolderInfo builds its path by
 * climbing the parent chain through services obtained from CoreSystem, and returns null when a
 * service or the object's parent source is missing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Slb.Ocean.Core;
using Slb.Ocean.Petrel;
using Slb.Ocean.Petrel.Basics;
using Slb.Ocean.Petrel.DomainObject;
using Slb.Ocean.Petrel.UI;

namespace Cyvelio.Petrel.ArcGis.Exporter.Utils
{
    public class ProjectGenericHelper
    {
        //==================================================================
        // Use this if you want to list all objects in a type
        public static IList<T> GetRootDomainObjects<T>()
        {
            IList<T> retList = new List<T>();
            // Only the objects yielded directly by PetrelProject.Inputs are tested; the loop does
            // not descend into them.
            foreach (Object element in PetrelProject.Inputs)
            {
                if (element is T)
                {
                    retList.Add((T)element);
                }
            }

            return(retList);
        }

        public static string GetFolderInfo(IIdentifiable obj)
        {
            IParentSourceFactory parentSourceFactory = CoreSystem.GetService<IParentSourceFactory>();
            if (parentSourceFactory == null)
                return null;

            INameInfoFactory nameFactory = CoreSystem.GetService<INameInfoFactory>(obj);
            if (nameFactory == null)
                return null;


            if (parentSourceFactory.GetParentSource(obj) == null)
                return null;

            StringBuilder folderString = new StringBuilder();
            // The path is built from right to left by inserting at index 0, so an object "Log" in
            // "Logs" under "Well A" yields "/Well A/Logs/Log".
            folderString.Insert(0, nameFactory.GetNameInfo(obj).DisplayName);
            folderString.Insert(0, "/");

            object parent = parentSourceFactory.GetParentSource(obj).Parent;
            // The walk stops at the Project, so the project's own name never appears in the path.
            while (parent != null && !(parent is Project))
            {
                folderString.Insert(0, nameFactory.GetNameInfo(parent).DisplayName);
                folderString.Insert(0, "/");
                parent = parentSourceFactory.GetParentSource(parent).Parent;
            }

            return folderString.ToString();
        }	

        public static string ProjectName()
        {
            var projectInfo = PetrelProject.GetProjectInfo(Slb.Ocean.Core.DataManager.DataSourceManager);
            return projectInfo.ProjectFile.Name;
        }
    }
}
