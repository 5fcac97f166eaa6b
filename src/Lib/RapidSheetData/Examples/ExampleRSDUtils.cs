/*
 * Joins list or array elements into one comma-separated string for display, using the same logic
 * in both overloads.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lib.RapidSheetData.Examples {
    public static class ExampleRSDUtils {

        /// <summary>
        /// Returns "null" for a null list and "" for an empty one. Null elements print as "null",
        /// and a separator follows every element except the last, so [1, null, 3] gives "1, null,
        /// 3".
        /// </summary>
        public static string ListToString<T>(List<T> list) {
            string str = "";
            if (list == null) {
                return "null";
            }
            for (int i = 0; i < list.Count; i++) {
                str += list[i] != null ? list[i].ToString() : "null";
                if (i < list.Count - 1) {
                    str += ", ";
                }
            }
            return str;
        }

        public static string ListToString<T>(T[] list) {
            string str = "";
            if (list == null) {
                return "null";
            }
            for (int i = 0; i < list.Length; i++) {
                str += list[i] != null ? list[i].ToString() : "null";
                if (i < list.Length - 1) {
                    str += ", ";
                }
            }
            return str;
        }

    }

}
