using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.WebUtilities;
using System.Collections.Generic;
using System.Linq;

namespace DraveRa.Insight.Wasm
{
    public static class NavigationManagerExtensions
    {
        #region Methods

        /// <summary>
        /// Gets the path of the base and relative URI.
        /// </summary>
        /// <param name="self">The instance to act on.</param>
        /// <param name="removeParam">if set to <c>true</c> removes query string</param>
        /// <returns>The path of the current URI.</returns>
        public static string GetPath(this NavigationManager self, bool removeParam = false)
        {
            var uri = self.ToAbsoluteUri(self.Uri);

            if (removeParam)
            {
                var path = string.Empty;
                // Walks every segment except the last, so both the query and the final path
                // segment are dropped; for "/reports/summary/42?x=1" the segments are "/",
                // "reports/", "summary/", "42", which gives "/reports/summary/" and then
                // "/reports/summary".
                for (int i = 0; i < uri.Segments.Length - 1; i++)
                {
                    path += uri.Segments[i];
                }
                // Trimming the trailing slash makes a root address with one segment return an
                // empty string, not "/".
                return path.TrimEnd("/".ToCharArray());
            }
            else
            {
                // AbsolutePath never includes the query or fragment, so this branch keeps the last
                // segment and drops only the query.
                return uri.AbsolutePath;
            }
        }

        /// <summary>
        /// Gets the query string of the base and relative URI.
        /// </summary>
        /// <param name="self">The instance to act on.</param>
        /// <returns>The query string of the current URI.</returns>
        public static string GetQueryString(this NavigationManager self)
        {
            // Query keeps its leading "?" and is empty when the address has no query.
            return self.ToAbsoluteUri(self.Uri).Query;
        }

        /// <summary>
        /// Appends the current query string, without the excluded key, to the given URL.
        /// </summary>
        /// <param name="self">The instance to act on.</param>
        /// <param name="url">The URL to append the query string to.</param>
        /// <param name="keyToExclude">The query key to leave out.</param>
        /// <returns>The URL with the remaining query parameters.</returns>
        public static string UpdateQueryString(this NavigationManager self, string url, string keyToExclude)
        {
            var queryString = self.GetQueryString();

            if (!string.IsNullOrWhiteSpace(queryString) && !string.IsNullOrWhiteSpace(keyToExclude))
            {
                // Each repeated key is flattened to one pair per value, so "?a=1&a=2" keeps both.
                return QueryHelpers.AddQueryString(url, QueryHelpers.ParseQuery(queryString).Where(v => v.Key != keyToExclude).SelectMany(x => x.Value, (col, value) => new KeyValuePair<string, string?>(col.Key, value)));
            }
            // With no query or no key to exclude, the url is returned untouched, so the current
            // query is not carried over at all.
            return url;
        }

        /// <summary>
        /// Gets the value of the parameter in the base and relative URI.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="self">The instance to act on.</param>
        /// <param name="key">The query key.</param>
        /// <param name="value">The parsed value.</param>
        /// <returns><c>true</c> if the value was found and parsed.</returns>
        public static bool TryGetQueryValue<T>(this NavigationManager self, string key, out T value)
        {
            var queryString = GetQueryString(self);

            // ParseQuery accepts the leading "?" and URL-decodes both keys and values before the
            // lookup.
            if (QueryHelpers.ParseQuery(queryString).TryGetValue(key, out var values))
            {
                // string 
                if (typeof(T) == typeof(string))
                {
                    // Several values for one key are joined with commas, so "?k=a&k=b" yields
                    // "a,b".
                    value = (T)(object)values.ToString();
                    return true;
                }
                // bool 
                else if (typeof(T) == typeof(bool) && bool.TryParse(values, out var boolValue))
                {
                    value = (T)(object)boolValue;
                    return true;
                }
                // short/int32 
                else if (typeof(T) == typeof(short) && short.TryParse(values, out var shortValue))
                {
                    value = (T)(object)shortValue;
                    return true;
                }
                else if (typeof(T) == typeof(int) && int.TryParse(values, out var int32Value))
                {
                    value = (T)(object)int32Value;
                    return true;
                }
                // decimal 
                else if (typeof(T) == typeof(decimal) && decimal.TryParse(values, out var decimalValue))
                {
                    value = (T)(object)decimalValue;
                    return true;
                }
                // double 
                else if (typeof(T) == typeof(double) && double.TryParse(values, out var doubleValue))
                {
                    value = (T)(object)doubleValue;
                    return true;
                }
            }

            // Reached for a missing key, a value that does not parse, or a T other than string,
            // bool, short, int, decimal or double.
            value = default(T);
            return false;
        }

        #endregion Methods
    }
}
