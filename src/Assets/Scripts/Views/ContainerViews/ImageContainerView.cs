/*
 * Loads a cached image into a raw image whenever the ImageAsset binding is assigned, copies its
 * aspect ratio to the fitter, then opens the container centred on screen at the texture's size
 * fitted between the view model's minimum and maximum size. Loading runs asynchronously with one
 * cancellation source that OnDestroy cancels, so a load that finishes after destruction returns
 * before touching the UI, and the loaded texture is destroyed with the view.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using Peppermint.DataBinding;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Utilities;
using BraviLor.Scripts.ViewModels;
using UnityEngine;
using UnityEngine.UI;

namespace BraviLor.Scripts.Views
{
    public class ImageContainerView : ContainerView
    {
        [SerializeField] private GameObject imageGameObject;
        [SerializeField] private RawImage rawImage;
        [SerializeField] private AspectRatioFitter aspectRatioFitter;

        private Texture2D _texture;
        private CachedAsset _imageAsset;
        public CachedAsset ImageAsset
        {
            get => _imageAsset;
            // The load is started and not awaited, so the setter returns at once and each
            // assignment starts a new load.
            set { _imageAsset = value; LoadImage(value).Forget(); }
        }

        private readonly CancellationTokenSource _cancellationTokenSource = new();

        protected override void AddBindings()
        {
            base.AddBindings();
            Bindings.Add(new Binding("ImageAsset", this, "ImageAsset"));
        }

        private async UniTask LoadImage(CachedAsset asset)
        {
            // Size is zeroed while the texture loads, before the container is opened at its real
            // size.
            Size = Vector2.zero;
            _texture = await FileUtility.LoadTexture(asset.CachedUrl, _cancellationTokenSource.Token);
            if (_cancellationTokenSource.IsCancellationRequested) return;
            rawImage.texture = _texture;

            // Width over height, for example 1920x1080 gives 1.777; the clamp keeps extreme shapes
            // within 0.001 to 1000.
            var aspectRatio = Mathf.Clamp(_texture.width / (float)_texture.height, 0.001f, 1000);
            aspectRatioFitter.aspectRatio = aspectRatio;

            var size = new Vector2(_texture.width, _texture.height);
            size = size.FitY(ContainerViewModel.MinSize, ContainerViewModel.MaxSize);
            var position = VectorUtility.ScreenSize * 0.5f;
            OpenContainer(size, position).Forget();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _cancellationTokenSource.Cancel();
            // The view owns the loaded texture, so it is destroyed here to free it.
            Destroy(_texture);
        }
    }
}
