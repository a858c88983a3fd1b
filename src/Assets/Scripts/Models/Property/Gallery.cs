/*
 * App-side gallery whose assets are NavigationItems, built from the API by its FromApi extension.
 */
using System.Collections.Generic;

namespace BraviLor.Scripts.Models.Property
{
    public class Gallery
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public GalleryPresentationMode PresentationMode { get; set; }
        public IList<NavigationItem> Assets { get; set; }
    }
}
