/*
 * Image page for the plot gallery. It loads a cached texture into a foreground image and a
 * background image that share one aspect ratio, reports clicks with its asset, and exposes its
 * horizontal alignment as the image's pivot x. The cancellation source is cancelled on destroy, so
 * a load that finishes late returns before touching the UI, and the texture is destroyed with the
 * page.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BraviLor.Scripts.Views
{
    public class PlotDetailImage : PlotDetailMedia
    {
        [SerializeField] private RectTransform imageRectTransform;
        [SerializeField] private RawImage image;
        [SerializeField] private AspectRatioFitter aspectRatioFitter;
        [SerializeField] private RawImage bgImage;
        [SerializeField] private AspectRatioFitter bgAspectRatioFitter;
        [SerializeField] private Image mediaContainerBackground;

        private Texture2D _texture;
        private CachedAsset _asset;
        
        private readonly CancellationTokenSource _cancellationTokenSource = new();

        /// <summary>
        /// Only the container background behind the image is coloured.
        /// </summary>
        public override Color mediaBackgroundColour { set => mediaContainerBackground.color = value; }
        
        public override Action<CachedAsset> OnClick { get; set; }

        public override float HorizontalAlignment
        {
            get => imageRectTransform.pivot.x;
            set
            {
                // Values are clamped to 0 to 1, so an overshooting tween still gives a valid
                // pivot, for example 1.2 becomes 1.
                var pivot = new Vector2(Mathf.Clamp01(value), imageRectTransform.pivot.y);
                imageRectTransform.pivot = pivot;
            }
        }

        private void Awake()
        {
            // The inherited rectTransform field is filled from this object's own component.
            rectTransform = GetComponent<RectTransform>();
        }
        
        public override async UniTask LoadMedia(CachedAsset asset)
        {
            _asset = asset;
            // The token is taken before awaiting and checked afterwards, so a page destroyed
            // during the load stops there.
            var token = _cancellationTokenSource.Token;
            _texture = await FileUtility.LoadTexture(asset.CachedUrl, token);
            if (token.IsCancellationRequested) return;
            image.texture = _texture;
            bgImage.texture = _texture;

            // For example, 800x1200 gives 0.667, and the same ratio is used for both fitters so
            // the background matches the foreground.
            var aspectRatio = Mathf.Clamp(_texture.width / (float)_texture.height, 0.001f, 1000);
            aspectRatioFitter.aspectRatio = aspectRatio;
            bgAspectRatioFitter.aspectRatio = aspectRatio;
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            OnClick?.Invoke(_asset);
        }

        private void OnDestroy()
        {
            // Cancelling first stops a pending load. The page owns its texture, so it is destroyed
            // here.
            _cancellationTokenSource.Cancel();
            Destroy(_texture);
        }
    }
}
