/*
 * Small shared helpers: pack URIs for the application's own resources and file name checks.
 */
using System;
using System.IO;

namespace AlriRia {
    public static class Utility {
        /// <summary>
        /// The pack URI of a resource compiled into the application; a leading '/' is optional.
        /// </summary>
        public static Uri ResourceLink(string path) {
            return new Uri($"pack://application:,,,/{path.TrimStart('/')}", UriKind.Absolute);
        }

        /// <summary>
        /// True for a non-blank name holding none of the platform's invalid file name characters.
        /// </summary>
        public static bool IsValidFileName(string fileName) {
            return !string.IsNullOrWhiteSpace(fileName) && fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }
    }
}
