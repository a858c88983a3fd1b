/*
 * Clickable page indicator. It reports its page index when clicked and dims to 60% alpha when not
 * the current page.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BraviLor.Scripts.Views.Container.Gallery
{
    public class GalleryPageKnob : MonoBehaviour, IPointerClickHandler
    {
        public Action<int> Selected;
        public int pageIndex;
        [SerializeField] private Image image;

        public Color Colour
        {
            // Sets the full colour, alpha included, which a later Toggle fade then overrides.
            set => image.color = value;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            Selected?.Invoke(pageIndex);
        }

        public virtual void Toggle(bool isSelected)
        {
            // Fades over 0.1 s to alpha 1 when selected and 0.6 otherwise.
            image.DOFade(isSelected ? 1f : 0.6f, 0.1f);
        }
    }
}
