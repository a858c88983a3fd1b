/*
 * Holds a gallery thumbnail's texture, cached asset and title for data binding, and destroys the
 * texture when the view model is destroyed.
 */
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Services;
using UnityEngine;

namespace BraviLor.Scripts.ViewModels
{
    public class GalleryThumbnailViewModel : ViewModel<GalleryThumbnailViewModel>
    {
        private Texture2D _texture2D;
        private CachedAsset _cachedAsset;
        private string _title;

        public Texture2D Texture2D
        {
            get => _texture2D;
            
            set => SetProperty(ref _texture2D, value);
        }

        public CachedAsset CachedAsset
        {
            get => _cachedAsset;
            set => SetProperty(ref _cachedAsset, value);
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public GalleryThumbnailViewModel(CachedAsset cachedAsset, Texture2D texture2D, string title)
        {
            // Only the texture is assigned through its property and raises a change notification;
            // the asset and title are stored directly.
            Texture2D = texture2D;
            _cachedAsset = cachedAsset;
            _title = title;
        }

        /// <summary>
        /// Destroys the texture itself, so any view still showing it loses the image.
        /// </summary>
        public override void Destroy()
        {
            if (_texture2D != null)
                Object.Destroy(_texture2D);
        }
    }
}
