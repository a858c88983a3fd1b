/*
 * Links an availability status id and name to the Unity colour used for it.
 */
using BraviLor.Scripts.Models.ApiModel;
using UnityEngine;

namespace BraviLor.Scripts.Models
{
    public class AvailabilityStatusTheme

    {
        public int Id { get; set; }
        public string Name { get; set; }
        public Color Color { get; set; }
    }
}
