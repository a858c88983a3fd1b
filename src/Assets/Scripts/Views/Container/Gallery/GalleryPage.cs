/*
 * One scroller cell showing a page of gallery thumbnails. It keeps a pool of thumbnail views that
 * grows to the largest page seen and never shrinks, and it hides the surplus views. Clicks from
 * each pooled thumbnail are forwarded through OnThumbnailSelect.
 */
using System;
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using Peppermint.DataBinding;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.ViewModels;
using UnityEngine;

namespace BraviLor.Scripts.Views.Container.Gallery
{
    public class GalleryPage : EnhancedScrollerCellView
    {
        [SerializeField] private GalleryThumbnailView thumbnailViewPrefab;

        /// <summary>
        /// Pool of instantiated views, reused across SetData calls as the scroller recycles this
        /// cell.
        /// </summary>
        private readonly List<GalleryThumbnailView> _thumbnails = new();
        public Action<CachedAsset> OnThumbnailSelect;

        public void SetData(List<GalleryThumbnailViewModel> thumbnailData)
        {
            // Only missing views are created. Example: 5 pooled and 7 requested instantiates 2
            // more, while 3 requested creates none.
            if (thumbnailData.Count >= _thumbnails.Count)
            {
                for (var i = _thumbnails.Count; i < thumbnailData.Count; i++)
                {
                    var thumbnail = Instantiate(thumbnailViewPrefab, transform);
                    // Subscribed once at creation and removed in OnDestroy, so reuse does not
                    // stack handlers.
                    thumbnail.OnClick += OnThumbnailClicked;
                    _thumbnails.Add(thumbnail);
                }
            }

            for (var index = 0; index < _thumbnails.Count; index++)
            {
                if (index >= thumbnailData.Count)
                {
                    // Surplus views stay pooled but inactive. With 5 pooled and 3 requested,
                    // indexes 3 and 4 are hidden.
                    _thumbnails[index].gameObject.SetActive(false);
                    continue;
                }
                
                _thumbnails[index].Init(thumbnailData[index]);
                _thumbnails[index].gameObject.SetActive(true);
            }
        }

        private void OnThumbnailClicked(CachedAsset asset)
        {
            OnThumbnailSelect?.Invoke(asset);
        }

        private void OnDestroy()
        {
            foreach (var thumbnail in _thumbnails)
            {
                thumbnail.OnClick -= OnThumbnailClicked;
            }
        }
    }
}
