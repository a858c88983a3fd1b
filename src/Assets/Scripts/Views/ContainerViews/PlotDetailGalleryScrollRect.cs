/*
 * Builds one media page per plot asset, choosing a video or image prefab. When there is more than
 * one page it also builds one knob per page, and clicking a knob snaps to that page. On each page
 * change it highlights the matching knob, pauses any playing video and plays the new page if it is
 * a video. Page clicks are forwarded as OnItemSelected.
 */
using System;
using System.Collections.Generic;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Models.Property;
using UnityEngine;

namespace BraviLor.Scripts.Views
{
    public class PlotDetailGalleryScrollRect : ContainerScrollRect<PlotDetailMedia>
    {
        [SerializeField] private PlotDetailImage imagePagePrefab;
        [SerializeField] private PlotDetailVideo videoPagePrefab;
        [SerializeField] private PlotDetailGalleryKnob knobPrefab;
        [SerializeField] private Transform knobContainer;

        public Action<CachedAsset> OnItemSelected;
        public Color mediaBackgroundColour;
        public Color knobColour;

        private readonly List<PlotDetailGalleryKnob> _knobs = new();
        
        public void SetupPages(List<PlotAsset> assets)
        {
            // A single asset gets no knobs, so no indicator is shown for a one-page gallery.
            var useKnobs = assets.Count > 1;
            for (var i = 0; i < assets.Count; i++)
            {
                var asset = assets[i];

                var prefab = asset.IsVideo ? videoPagePrefab as PlotDetailMedia : imagePagePrefab;
                var plotDetailMedia = Instantiate(prefab, transform);
                plotDetailMedia.mediaBackgroundColour = mediaBackgroundColour;
                // Loading starts without being awaited, so pages exist before their media arrives.
                plotDetailMedia.LoadMedia(asset.Asset);
                plotDetailMedia.OnClick += OnMediaSelected;
                pages.Add(plotDetailMedia);

                if (!useKnobs) continue;

                var knob = Instantiate(knobPrefab, knobContainer);
                knob.Colour = knobColour;
                // The knob stores its page index and passes it back through Selected, and
                // OnKnobSelected snaps to that index.
                knob.pageIndex = i;
                knob.Selected += OnKnobSelected;
                _knobs.Add(knob);
            }

            // The first page is selected at once, which highlights its knob and starts it if it is
            // a video. At least one asset is required, because pages[0] is read.
            OnPageChange(0);
        }

        private void OnMediaSelected(CachedAsset asset)
        {
            OnItemSelected?.Invoke(asset);
        }

        private void OnKnobSelected(int pageIndex)
        {
            SnapToPage(pageIndex);
        }

        protected override void OnPageChange(int pageIndex)
        {
            foreach (var knob in _knobs)
            {
                knob.Toggle(knob.pageIndex == pageIndex);
            }

            // Every video that is playing is paused before the new page is started, so at most one
            // plays.
            foreach (var page in pages)
            {
                var video = page as PlotDetailVideo;
                if (video == null) continue;
                if (video.IsPlaying) video.PauseVideo();
            }

            var activeVideo = pages[pageIndex] as PlotDetailVideo;
            if (activeVideo != null) activeVideo.PlayVideo();
            base.OnPageChange(pageIndex);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            foreach (var knob in _knobs)
            {
                knob.Selected -= OnKnobSelected;
            }

            foreach (var page in pages)
            {
                page.OnClick -= OnMediaSelected;
            }
        }
    }
}
