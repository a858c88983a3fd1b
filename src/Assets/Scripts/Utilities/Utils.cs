/*
 * General helpers: an internet reachability check, a deep copy made by binary serializing and
 * deserializing through memory, and a walk over a navigation tree.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BraviLor.Scripts.Models;
using UnityEngine;

namespace BraviLor.Scripts.Utilities
{
    public static class Utils
    {
        public static bool CheckInternet() => Application.internetReachability != NetworkReachability.NotReachable;

        public static T DeepClone<T>(T obj)
        {
            using(var ms = new MemoryStream())
            {
                var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                formatter.Serialize(ms, obj);
                ms.Position = 0;

                return (T) formatter.Deserialize(ms);
            }
        }
        
        /// <summary>
        /// Yields nodes in pre-order, each parent before its children; a null root, or a null entry
        /// among SubNodes, yields nothing.
        /// </summary>
        public static IEnumerable<NavigationItem> AllItems(this NavigationItem root) {
            if(root == null)
                yield break;

            yield return root;

            if (root.SubNodes == null) yield break;

            foreach (var child in root.SubNodes.SelectMany(AllItems))
            {
                yield return child;
            }
        }
    }
}
