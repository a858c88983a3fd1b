/*
 * Turns a hex colour string such as "FF8000" or "#FF8000CC" into a Unity Color. A missing leading
 * '#' is added first. The length then decides how the string is read: 7 characters give RGB with
 * full alpha, and 9 characters give RGBA.
 */
using UnityEngine;

namespace BraviLor.Scripts.Utilities
{
    public static class ColorExtension
    {
        public static Color ConvertFromHexCode(this string code)
        {
            // Adding the '#' lets the same substring offsets work whether or not the caller wrote
            // one.
            if (!code.StartsWith("#"))
                code = "#" + code;

            if (code.Length == 7)
            {
                // Example: "FF8000" becomes "#FF8000", then FF=255, 80=128, 00=0, with alpha 255.
                return new Color32(
                    (byte)System.Convert.ToInt32(code.Substring(1, 2), 16),
                    (byte)System.Convert.ToInt32(code.Substring(3, 2), 16),
                    (byte)System.Convert.ToInt32(code.Substring(5, 2), 16),
                    255);
            }

            if (code.Length == 9)
            {
                return new Color32(
                    System.Convert.ToByte(code.Substring(1, 2), 16),
                    System.Convert.ToByte(code.Substring(3, 2), 16),
                    System.Convert.ToByte(code.Substring(5, 2), 16),
                    System.Convert.ToByte(code.Substring(7, 2), 16));
            }

            // Any length other than 7 or 9 falls through to the default Color.
            return default;
        }
    }
}
