/*
 * Holds every constellation description asset and hands them out ordered by SortOrderValue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Bejeweled.Content.Proto.Constellations
{
    public class ConstellationList : ScriptableObject, IContentList<ConstellationDescription>
    {
        public static readonly string ResourceFile = "AllConstellations_List";
        
        public string CodeGenClass;
        public string CodeGenPath;
        public string CodeGenTemplate;
        public string ContentDirectory;

        public List<ConstellationDescription> AllItems;

        public List<ConstellationDescription> Items()
        {
            // Sorts a copy, so AllItems keeps its asset order; List.Sort is unstable, so entries
            // with equal SortOrderValue have no fixed order.
            List<ConstellationDescription> list = new List<ConstellationDescription>(AllItems);
            list.Sort((x, y) => x.SortOrderValue - y.SortOrderValue);
            return list;
        }
    }
}
