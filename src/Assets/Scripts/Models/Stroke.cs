/*
 * A line style: a Unity colour and a width.
 */
using UnityEngine;

namespace BraviLor.Scripts.Models
{
    public class Stroke
    {
        public Color Color { get; set; }
        public double Width { get; set; }
    }
}
