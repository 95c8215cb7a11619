/*
 * String and collection helpers. They wrap sequences in bindable or observable collections and
 * treat ids as empty when they are null, empty or zero. They also substitute, HTML-encode or
 * shorten strings, passing null or empty input straight through.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using Caliburn.Micro;

namespace Evtalix.Framework
{
    public static class ObjectExtensions
    {
        public static BindableCollection<T> ToBindableList<T>(this IEnumerable<T> enumerable)
        {
            return new BindableCollection<T>(enumerable);
        }

        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> enumerable)
        {
            return new ObservableCollection<T>(enumerable);
        }

        /// <summary>
        /// The string "0" counts as empty, matching the integer zero id.
        /// </summary>
        public static bool IsEmptyId(this string str)
        {
            return string.IsNullOrEmpty(str) || str == "0";
        }

        public static bool IsEmptyId(this int id)
        {
            return id == 0;
        }

        /// <summary>
        /// GetValueOrDefault turns null into 0, so null and 0 are both treated as empty.
        /// </summary>
        public static bool IsEmptyOrNullId(this int? id)
        {
            return id.GetValueOrDefault() == 0;
        }

        public static bool IsNotEmptyOrNullId(this int? id)
        {
            return !id.IsEmptyOrNullId();
        }

        public static bool IsNotEmptyId(this string str)
        {
            return !str.IsEmptyId();
        }

        public static bool IsNotEmptyId(this int id)
        {
            return !id.IsEmptyId();
        }

        public static bool IsNullOrEmpty(this string str)
        {
            return string.IsNullOrEmpty(str);
        }

        public static bool IsNotNullOrEmpty(this string str)
        {
            return !string.IsNullOrEmpty(str);
        }

        public static string ReplaceNullOrEmpty(this string str, string subst)
        {
            if (!string.IsNullOrEmpty(str)) return str;
            return subst;
        }

        public static string HtmlEncode(this string str)
        {
            // Null or empty input is returned unchanged, so null stays null.
            if (string.IsNullOrEmpty(str)) return str;

            return WebUtility.HtmlEncode(str);
        }

        public static string Truncate(this string str, int maxLength)
        {
            if (string.IsNullOrEmpty(str)) return str;

            // For example, "hello world" with maxLength 8 has length 11, which is over 8, so it
            // becomes "hello" plus "..." to give "hello...", 8 characters. When truncation
            // happens, a maxLength below 3 gives Substring a negative length and it throws.
            return str.Length > maxLength ? str.Substring(0, maxLength - "...".Length) + "..." : str;
        }
    }
}
