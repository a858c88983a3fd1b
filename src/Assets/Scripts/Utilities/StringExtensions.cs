/*
 * String helpers that classify a path or URL by extension, format byte counts, and wrap digit runs
 * in TextMeshPro mspace tags.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace BraviLor.Scripts.Utilities
{
    public static class StringExtensions
    {
        /// <summary>
        /// Matching lowercases the extension first, so a name ending in .PNG still counts as an
        /// image.
        /// </summary>
        public static bool IsImage(this string url) =>
            new[] {".jpg", ".png", ".jpeg", ".bmp", ".jfif"}
                .Contains(Path.GetExtension(url).ToLower());

        public static bool IsMovie(this string url) =>
            new[] {".mov", ".avi", ".mp4", ".m4v", ".wmv"}
                .Contains(Path.GetExtension(url).ToLower());

        public static bool IsPdf(this string url) =>
            new[] {".pdf"}.Contains(Path.GetExtension(url).ToLower());

        /// <summary>
        /// Accepts only absolute http or https URLs whose path has no extension or a listed page
        /// extension; a path ending in /docs passes, one ending in .pdf fails.
        /// </summary>
        public static bool IsWebSite(this string url)
        {
            var extensions = new[] {".html", ".htm", ".php", ".aspx", ".asp"};
            return Uri.TryCreate(url, UriKind.Absolute, out var result)
               && (result.Scheme == "http" || result.Scheme == "https")
               && (!Path.HasExtension(result.AbsolutePath)
                   || extensions.Contains(Path.GetExtension(result.AbsolutePath).ToLower()));
        }

        /// <summary>
        /// Picks the largest unit up to GB that the value reaches, with two decimals for GB, one
        /// for MB and none below; 1536 gives 2KB and 1572864 gives 1.5MB.
        /// </summary>
        public static string BytesToString(this long bytes)
        {
            float value = bytes;
            var postfix = "B";
            var precision = 0;
            if(bytes >= 1024 * 1024 * 1024)
            {
                value /= 1024 * 1024 * 1024;
                postfix = "GB";
                precision = 2;
            }
            else if (bytes >= 1024 * 1024)
            {
                value /= 1024 * 1024;
                precision = 1;
                postfix = "MB";
            }
            else if (bytes >= 1024)
            {
                value /= 1024;
                postfix = "KB";
            }
            var format = String.Format("N{0}", precision);
            return value.ToString(format) + postfix;
        }

        /// <summary>
        /// Each digit run is wrapped on its own, so 12:05 gives two tagged runs around the colon.
        /// </summary>
        public static string MonospaceNumbers(this string str, float monospaceSize = 20f)
        {
            var openTag = $"<mspace={monospaceSize}>";
            var pattern = new Regex("\\d+");
            return pattern.Replace(str , match => openTag + match.Value + "</mspace>");
        }
    }
}
