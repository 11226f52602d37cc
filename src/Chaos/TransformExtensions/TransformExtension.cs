/*
 * Helpers on Unity Transforms for rotating about a pivot, building a slash-separated hierarchy
 * path, finding and destroying direct children, and looking up a named child's component. Each
 * method works on its own and keeps no state between calls.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Chaos.TransformExtensions
{
    public static class TransformExtension
    {
        public static void RotateAroundTowardTarget(this Transform trans, Vector3 pivot, Vector3 target)
        {
            // Transform.RotateAround takes degrees, so the value from
            // Globals.Vector3AngleWithPivot is used as a rotation in degrees about the Z axis
            // through pivot.
            var pivotDiff = Globals.Vector3AngleWithPivot(target, pivot, trans.position);
            trans.RotateAround(pivot, Vector3.forward, pivotDiff);
        }

        /// <summary>
        /// Joins the names from the root down to this transform and then drops the root's own name.
        /// For example, Root/Panel/Button yields "Panel/Button".
        /// </summary>
        public static string GetPath(this Transform trans)
        {
            // Don't include the root
            if (trans.parent == null)
            {
                return string.Empty;
            }
            string path = trans.gameObject.name;
            while (trans.parent != null)
            {
                trans = trans.parent;
                path = trans.gameObject.name + "/" + path;
            }
            var readPath = path.IndexOf("/");
            if (readPath >= 0)
            {
                return path.Substring(path.IndexOf("/") + 1);
            }
            return path;
        }

        /// <summary>
        /// Only direct children are checked, with an exact, case-sensitive name match.
        /// Grandchildren are not searched.
        /// </summary>
        public static List<GameObject> FindChildrenWithName(this Transform trans, string name)
        {
            var found_children = new List<GameObject>();
            foreach (Transform t in trans)
            {
                if (t.gameObject.name == name)
                {
                    found_children.Add(t.gameObject);
                }
            }
            return found_children;
        }

        /// <summary>
        /// Children are collected first and destroyed afterwards, because DestroyImmediate removes
        /// a child at once and would change the hierarchy being enumerated. An empty exclude name
        /// excludes nothing; otherwise every direct child with that name is kept.
        /// </summary>
        public static void DestroyChildren(this Transform trans, bool destroyImmediate = false, string excludeGameObjName = "")
        {
            var children = new List<GameObject>();
            foreach (Transform child in trans)
            {
                if (excludeGameObjName != string.Empty &&
                    child.gameObject.name == excludeGameObjName)
                {
                    continue;
                }
                children.Add(child.gameObject);
            }
            if (destroyImmediate)
            {
                children.ForEach(child => UnityEngine.Object.DestroyImmediate(child));
            }
            else
            {
                children.ForEach(child => UnityEngine.Object.Destroy(child));
            }
        }

        /// <summary>
        /// Transform.Find accepts a child name or a slash path relative to this transform. When
        /// nothing is found, the default value of t is returned and GetComponent is never called.
        /// </summary>
        public static t FindAndGet<t>(this Transform trans, string givenName)
        {
            var found = trans.Find(givenName);
            if (found == null)
            {
                return default(t);
            }
            return found.GetComponent<t>();
        }

    }
}
