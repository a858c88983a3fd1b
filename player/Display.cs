// The stand-in for the display: every active object that shows something, with its place on the screen.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using RenderHeads.Media.AVProVideo;
using Shapes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Vuplex.WebView;

namespace BraviLor.Player
{
    public class Shown
    {
        public GameObject GameObject;
        public string Path, Kind, Text, Sprite, Detail;
        public Color? Colour;
        /// <summary>
        /// Alpha multiplies every CanvasGroup alpha from the root down with the colour's own alpha;
        /// Angle is the z Euler angle in degrees.
        /// </summary>
        public float Alpha, Angle;
        public Rect Rect;
        public Vector2 Centre => Rect.center;

        public override string ToString()
        {
            var s = $"{Path} {Kind}";
            if (Text != null) s += $" \"{Text.Replace("\n", "\\n")}\"";
            if (Sprite != null) s += " sprite=" + Sprite;
            if (!string.IsNullOrEmpty(Detail)) s += " " + Detail;
            // Channels are truncated: a colour of (1, 0.5, 0) gives 127.5 for green and prints
            // #FF7F00.
            if (Colour is { } c) s += $" #{(int)(c.r * 255):X2}{(int)(c.g * 255):X2}{(int)(c.b * 255):X2}";
            if (Alpha < .995f) s += $" a={Display.F(Alpha)}";
            s += $" @{Display.F(Rect.x)},{Display.F(Rect.y)} {Display.F(Rect.width)}x{Display.F(Rect.height)}";
            // Euler angles wrap, so an angle within 0.05 of 0 or of 360, such as 359.97, counts as
            // unrotated.
            if (Mathf.Abs(Angle) > .05f && Mathf.Abs(Angle - 360) > .05f) s += $" rot={Display.F(Angle)}";
            return s;
        }
    }

    public static class Display
    {
        static string P(Vector3 p) => $"({F(p.x)},{F(p.y)})";
        /// <summary>
        /// Values within 0.05 of a whole number print with no decimals, others with at most one and
        /// a dot: 3.04 gives "3", 3.26 gives "3.3".
        /// </summary>
        public static string F(float v) => v.ToString(Mathf.Abs(v - Mathf.Round(v)) < .05f ? "0" : "0.#", CultureInfo.InvariantCulture);

        /// <summary>
        /// Walks each scene root depth first, adding an object's components before its children's,
        /// so the list follows hierarchy order.
        /// </summary>
        public static List<Shown> Visible()
        {
            var list = new List<Shown>();
            foreach (var root in PlayerLoop.SceneRoots.ToList()) Walk(root.transform, null, 1, null, list);
            return list;
        }

        /// <summary>
        /// A rotated RectTransform gets the axis-aligned box of its four world corners; any other
        /// Transform gives a zero-size rect at its position.
        /// </summary>
        static Rect Bounds(Transform t)
        {
            var corners = new Vector3[4];
            if (t is RectTransform rt) rt.GetWorldCorners(corners);
            else for (var i = 0; i < 4; i++) corners[i] = t.position;
            float x0 = corners.Min(p => p.x), y0 = corners.Min(p => p.y);
            return new Rect(x0, y0, corners.Max(p => p.x) - x0, corners.Max(p => p.y) - y0);
        }

        // clip: the rect of the nearest mask above (what lies wholly outside it is not seen)
        static void Walk(Transform t, string path, float alpha, Rect? clip, List<Shown> list)
        {
            var go = t.gameObject;
            // An inactive object ends the branch, so its children are never visited.
            if (!go.activeSelf) return;
            path = (path == null ? "" : path + "/") + go.name.Replace("(Clone)", "");
            // Alpha passes down to the children: a group of 0.5 under another of 0.5 leaves 0.25.
            foreach (var g in go.GetComponents<CanvasGroup>()) alpha *= g.alpha;
            foreach (var c in go.GetComponents<Component>())
                if (Describe(c, alpha) is { } s && (clip is not { } r || r.Overlaps(s.Rect)))
                {
                    if (clip is { } k)
                    {
                        // A clip of (0,0,100,100) and a rect of (80,-10,50,50) give x 80, y 0,
                        // width 100-80 = 20 and height 40-0 = 40.
                        float x = Mathf.Max(k.xMin, s.Rect.xMin), y = Mathf.Max(k.yMin, s.Rect.yMin);
                        s.Rect = new Rect(x, y, Mathf.Min(k.xMax, s.Rect.xMax) - x, Mathf.Min(k.yMax, s.Rect.yMax) - y);
                    }
                    s.Path = path;
                    list.Add(s);
                }
            // Set after this object's own components, so a mask clips only its descendants; a
            // nearer mask's bounds replace the outer clip rather than intersect with it.
            if (go.GetComponent<RectMask2D>() != null || go.GetComponent<Mask>() != null) clip = Bounds(t);
            for (var i = 0; i < t.childCount; i++) Walk(t.GetChild(i), path, alpha, clip, list);
        }

        /// <summary>
        /// Returns null for other component types, a disabled or empty graphic, a total alpha under
        /// 0.005, or a UI Graphic under half a unit wide or high.
        /// </summary>
        static Shown Describe(Component c, float alpha)
        {
            var s = new Shown { GameObject = c.gameObject };
            switch (c)
            {
                case TMP_Text x when x.enabled && !string.IsNullOrEmpty(x.text):
                    // Each span from < to > with no angle bracket inside is dropped, so
                    // "<b>Start</b>" becomes "Start".
                    s.Kind = "text"; s.Text = Regex.Replace(x.text, "<[^<>]*>", ""); s.Colour = x.color; // the rich text tags as shown
                    if (x.font != null) s.Detail = "font=" + x.font.name;
                    break;
                case Text x when x.enabled && !string.IsNullOrEmpty(x.text):
                    s.Kind = "text"; s.Text = x.text; s.Colour = x.color; break;
                case RawImage x when x.enabled:
                    s.Kind = "rawimage"; s.Colour = x.color;
                    s.Detail = x.texture != null ? $"texture {x.texture.width}x{x.texture.height}" : "no-texture"; break;
                case Image x when x.enabled:
                    s.Kind = "image"; s.Colour = x.color; s.Sprite = x.sprite != null ? x.sprite.name : null; break;
                case Disc x:
                    s.Kind = "disc"; s.Colour = x.Color;
                    s.Detail = $"radius={F(x.Radius)} thickness={F(x.Thickness)} angles={F(x.AngRadiansStart * Mathf.Rad2Deg)}..{F(x.AngRadiansEnd * Mathf.Rad2Deg)}"; break;
                case Line x:
                    s.Kind = "line"; s.Colour = x.Color;
                    s.Detail = $"{P(x.transform.TransformPoint(x.Start))}-{P(x.transform.TransformPoint(x.End))}"; break;
                case MediaPlayer x:
                    s.Kind = "video";
                    s.Detail = $"{x.MediaPath?.Path} {(x.Control != null && x.Control.IsPlaying() ? "playing" : "stopped")}";
                    if (x.Control != null) s.Detail += $" volume={F(x.Control.GetVolume())}";
                    if (x.Info != null) s.Detail += $" size={x.Info.GetVideoWidth()}x{x.Info.GetVideoHeight()}"; break;
                case CanvasWebViewPrefab x:
                    s.Kind = "webview"; s.Detail = x.WebView?.Url ?? x.InitialUrl; break;
                case CanvasKeyboard:
                    s.Kind = "keyboard"; break;
                default:
                    return null;
            }
            s.Alpha = alpha * (s.Colour?.a ?? 1);
            if (s.Alpha < .005f) return null;
            s.Rect = Bounds(c.transform);
            if (c is Disc d)
            {
                // Radius 40, thickness 10 and x scale 2 give r = 90: a 180 by 180 square centred
                // on the disc.
                var r = (d.Radius + d.Thickness / 2) * c.transform.lossyScale.x;
                s.Rect = new Rect(c.transform.position.x - r, c.transform.position.y - r, 2 * r, 2 * r);
            }
            // Only UI Graphics are dropped for size, so a MediaPlayer on a plain Transform stays
            // with a zero-size rect.
            if (c is Graphic && (s.Rect.width < .5f || s.Rect.height < .5f)) return null;
            s.Angle = c.transform.rotation.eulerAngles.z;
            return s;
        }

        // a text shown, a sprite's name, an object's name or a part of its path; the topmost first
        public static Shown Find(string label)
        {
            var l = label.Trim().Trim('"').ToLowerInvariant();
            var shown = Visible();
            bool Is(string s) => s != null && s.ToLowerInvariant() == l;
            bool Has(string s) => s != null && s.ToLowerInvariant().Contains(l);
            // Tries exact text, exact sprite name, exact object name, text containing the label,
            // then every slash-separated part found in "path/text/sprite", taking the last match
            // each time; null if none.
            return shown.LastOrDefault(s => Is(s.Text)) ?? shown.LastOrDefault(s => Is(s.Sprite))
                ?? shown.LastOrDefault(s => Is(s.GameObject.name.Replace("(Clone)", ""))) ?? shown.LastOrDefault(s => Has(s.Text))
                ?? shown.LastOrDefault(s => l.Split('/').All(part => $"{s.Path}/{s.Text}/{s.Sprite}".ToLowerInvariant().Contains(part)));
        }
    }
}
