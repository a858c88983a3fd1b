/*
 * Gallery page knob that animates to selectedWidth at its current height when selected, and back
 * to the size it had in Awake otherwise.
 */
using DG.Tweening;
using BraviLor.Scripts.Views.Container.Gallery;
using UnityEngine;

namespace BraviLor.Scripts.Views
{
    public class PlotDetailGalleryKnob : GalleryPageKnob
    {
        [SerializeField] private RectTransform rectTransform;
        [SerializeField] private float selectedWidth;

        private Vector2 _cachedSizeDelta;
        
        private void Awake()
        {
            // The size at Awake is kept as the unselected size to return to.
            _cachedSizeDelta = rectTransform.sizeDelta;
        }
        
        public override void Toggle(bool isSelected)
        {
            base.Toggle(isSelected);
            var endSize = isSelected ? new Vector2(selectedWidth, rectTransform.sizeDelta.y) : _cachedSizeDelta;
            rectTransform.DOSizeDelta(endSize, 0.2f);
        }
    }
}
