/*
 * Gallery thumbnail bound to a GalleryThumbnailViewModel. It shows the title, fades in the texture
 * at its aspect ratio, and reports its CachedAsset when clicked. Texture changes start from fully
 * transparent, so every new image fades in.
 */
using System;
using DG.Tweening;
using EnhancedUI.EnhancedScroller;
using Peppermint.DataBinding;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.ViewModels;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BraviLor.Scripts.Views.Container.Gallery
{
    public class GalleryThumbnailView : View<GalleryThumbnailViewModel>, IPointerClickHandler
    {
        [SerializeField] private TMP_Text title;
        [SerializeField] private RawImage rawImage;
        [SerializeField] private AspectRatioFitter aspectRatioFitter;

        public CachedAsset Asset { get; set; }
        public Action<CachedAsset> OnClick;

        public string Title
        {
            set => title.text = value;
        }

        public Texture2D Texture
        {
            set => SetTexture(value);
        }

        public void Init(GalleryThumbnailViewModel viewModel)
        {
            base.Init(viewModel);
            CreateBindings();
        }

        protected override void CreateBindings()
        {
            // Binds view-model properties to this view's setters: Texture2D to Texture, Title to
            // Title, and CachedAsset to Asset.
            Bindings.Add(new Binding(nameof(GalleryThumbnailViewModel.Texture2D), this, nameof(Texture)));
            Bindings.Add(new Binding(nameof(GalleryThumbnailViewModel.Title), this, nameof(Title)));
            Bindings.Add(new Binding(nameof(GalleryThumbnailViewModel.CachedAsset), this, nameof(Asset)));
            base.CreateBindings();
        }

        private void SetTexture(Texture texture)
        {
            // Stops any running fade so it cannot overwrite the reset alpha below.
            rawImage.DOKill();
            rawImage.color = new Color(1f, 1f, 1f, 0f);
            
            // A null texture leaves the image transparent, with its old texture still assigned.
            if (texture == null)
                return;

            // Width over height, clamped to [0.001, 1000]. A 1920×1080 image gives about 1.78, and
            // a zero height gives infinity, which clamps to 1000.
            aspectRatioFitter.aspectRatio = Mathf.Clamp((float)texture.width / texture.height, 0.001f, 1000);
            rawImage.texture = texture;
            rawImage.DOFade(1, 0.5f);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            OnClick?.Invoke(Asset);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Kills the fade so it does not run on a destroyed image.
            rawImage.DOKill();
        }
    }
}
