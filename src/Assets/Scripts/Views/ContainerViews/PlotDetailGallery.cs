/*
 * Wraps a paging scroll rect of plot media, forwards its item selections, and fades itself in or
 * out through a CanvasGroup. The colour fields must be set before Setup, because Setup copies them
 * to the scroll rect before it builds the pages. AlignImages tweens the horizontal alignment of
 * every page together.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Models.Property;
using BraviLor.Scripts.Views.Container.Gallery;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BraviLor.Scripts.Views
{
    public class PlotDetailGallery : MonoBehaviour
    {
        [SerializeField] private PlotDetailGalleryScrollRect scrollRect;
        [SerializeField] private CanvasGroup canvasGroup;
        
        public Action<CachedAsset> OnGalleryItemSelected;
        public Color mediaBackgroundColour;
        public Color knobColour;

        private bool _isActive = true;
        private Tweener _fadeTween;
        private Tweener _alignmentTween;
        
        /// <summary>
        /// Write-only and passed straight to the scroll rect, which the container uses to lock
        /// dragging during its own gestures.
        /// </summary>
        public bool draggingEnabled
        {
            set => scrollRect.draggingEnabled = value;
        }

        private void Awake()
        {
            scrollRect.OnItemSelected += OnItemSelected;
        }

        private void OnItemSelected(CachedAsset asset)
        {
            OnGalleryItemSelected?.Invoke(asset);
        }

        public void Setup(List<PlotAsset> assets, bool startActive = true)
        {
            // The object is activated first, so the pages are built on an active object.
            gameObject.SetActive(true);
            scrollRect.mediaBackgroundColour = mediaBackgroundColour;
            scrollRect.knobColour = knobColour;
            scrollRect.SetupPages(assets);
            
            // A gallery started inactive is fully transparent and ignores input until Toggle shows
            // it.
            if (!startActive)
            {
                _isActive = false;
                canvasGroup.alpha = 0;
                canvasGroup.interactable = false;
                canvasGroup.blocksRaycasts = false;
            }
        }

        public void Toggle()
        {
            _isActive = !_isActive;
            var endAlpha = _isActive ? 1 : 0;
            // The running fade is killed so that the new one starts from the current alpha. Input
            // state is applied only when the fade completes.
            _fadeTween?.Kill();
            _fadeTween = canvasGroup.DOFade(endAlpha, 0.2f).OnComplete(() =>
            {
                canvasGroup.interactable = _isActive;
                canvasGroup.blocksRaycasts = _isActive;
            });
        }

        public void EndDragging()
        {
            scrollRect.OnEndDrag(new PointerEventData(EventSystem.current));
        }

        public void AlignImages(float percentage)
        {
            var images = scrollRect.pages;
            // With no pages there is nothing to tween.
            if (images.Count <= 0) return;
            _alignmentTween?.Kill();
            // The first page's value is taken as the start for all pages, which holds because they
            // are always set together.
            var originalValue = images[0].HorizontalAlignment;
            _alignmentTween = DOVirtual.Float(originalValue, percentage, 0.2f, value =>
            {
                foreach (var page in images)
                {
                    page.HorizontalAlignment = value;
                }
            }).SetEase(Ease.InOutQuad);
        }
        
        private void OnDestroy()
        {
            scrollRect.OnItemSelected -= OnItemSelected;
            _alignmentTween?.Kill();
        }
    }
}
