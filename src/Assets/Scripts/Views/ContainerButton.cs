/*
 * Drives one toolbar button. Pointer events tint its background with short DOTween colour tweens
 * and report press and release through OnPress and OnRelease. Toggle flips Active and swaps the
 * background and icon colours and the icon sprite. The owner must set WallModeTheme and then call
 * CacheBackgroundColour before use, because removing a highlight tweens back to the cached colour.
 * _canTrigger is set on enter and cleared on exit, and it gates both press and release so they
 * fire only while the pointer is over the button.
 */
using DG.Tweening;
using BraviLor.Scripts.Models;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BraviLor.Scripts.Views
{
    public class ContainerButton : MonoBehaviour, IContainerButtonHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private Image iconImage;
        [SerializeField] private Image backgroundImage;
        [SerializeField] private RectTransform background;
        
        public ContainerToolbar.ButtonType type;
        public bool toggleable;
        private bool _canTrigger;
        
        private Color _primaryColour;
        private Color _secondaryColour;
        /// <summary>
        /// Resting background colour that HighlightBackground(false) tweens back to. It keeps its
        /// default value until CacheBackgroundColour runs, and Toggle never updates it.
        /// </summary>
        private Color _backgroundCached;
        
        private const float BackgroundTransitionDuration = 0.3f;
        private Tweener _backgroundColourChange;
        private Tweener _iconColourChange;

        public Sprite Icon
        {
            get => iconImage.sprite;
            set => iconImage.sprite = value;
        }
        
        public Sprite toggledIcon;
        public Sprite defaultIcon;

        public System.Action<ContainerButton> OnPress;
        public System.Action<ContainerButton> OnRelease;

        // -------------------------------------------------------------------------------------------
        // PROPERTIES
        // -------------------------------------------------------------------------------------------

        public WallModeTheme WallModeTheme
        {
            set
            {
                _primaryColour = value.ToolbarPrimary;
                _secondaryColour = value.ToolbarSecondary;

                iconImage.color = _secondaryColour;
                backgroundImage.color = _primaryColour;
            }
        }
        
        public bool Visible 
        {
            set => gameObject.SetActive(value);
            get => gameObject.activeSelf;
        }
        
        public bool Active {get; private set; }

        public bool ShowBottomBorder
        {
            set
            {
                Vector2 offsetMin = background.offsetMin;
                // Raising the background's bottom edge by one unit leaves a one-unit strip
                // uncovered at the bottom; false puts the edge back flush.
                offsetMin.y = value ? 1 : 0;
                background.offsetMin = offsetMin;
            }
        }

        // -------------------------------------------------------------------------------------------
        // PUBLIC METHODS
        // -------------------------------------------------------------------------------------------

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Highlights only when the press began on this button and it is not toggled on, so a
            // held press that leaves and re-enters shows the highlight again.
            if (eventData.pointerPress == gameObject && !Active)
            {
                 HighlightBackground();
            }

            _canTrigger = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _canTrigger = false;
            if (!Active) HighlightBackground(false);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // A press counts only between OnPointerEnter and OnPointerExit; once the pointer has
            // left, presses are ignored.
            if (!_canTrigger) return;
            HighlightBackground();
            OnPress?.Invoke(this);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (_canTrigger)
            {
                OnRelease?.Invoke(this);
            }
            
            // Toggleable buttons keep the highlight here, and the Toggle that follows the release
            // then tweens them to their toggled colours.
            if (!toggleable) HighlightBackground(false);
        }

        /// <summary>
        /// Flips Active, tweens the colours and swaps the sprite. For example, a primary background
        /// with a secondary icon becomes a secondary background with a primary icon and the toggled
        /// sprite, and a second call reverses this.
        /// </summary>
        public void Toggle()
        {
            if (Active)
            {
                Active = false;
                TweenBackground(_primaryColour);
                TweenIconColour(_secondaryColour);
                Icon = defaultIcon;
            }
            else
            {
                Active = true;
                TweenBackground(_secondaryColour);
                TweenIconColour(_primaryColour);
                Icon = toggledIcon;
            }
        }

        // -------------------------------------------------------------------------------------------
        // PRIVATE METHODS
        // -------------------------------------------------------------------------------------------

        private Color CalculateBackgroundHighlight(float t = 0.2f)
        {
            // Mixes 20% white into the current colour: a background of (0, 0, 0.5, 1) becomes
            // (0.2, 0.2, 0.6, 1).
            return Color.Lerp(backgroundImage.color, Color.white, t);
        }

        private void HighlightBackground(bool shouldHighlight = true)
        {
            TweenBackground(shouldHighlight ? CalculateBackgroundHighlight() : _backgroundCached);
        }

        public void CacheBackgroundColour()
        {
            _backgroundCached = backgroundImage.color;
        }

        private void TweenBackground(Color destinationColour)
        {
            // Kills the running tween first so two tweens never write the colour at once. The new
            // tween starts from the current colour, which may be partway through the previous
            // tween.
            _backgroundColourChange?.Kill();
            _backgroundColourChange = DOVirtual.Color(backgroundImage.color, destinationColour, BackgroundTransitionDuration, value => backgroundImage.color = value);
        }

        private void TweenIconColour(Color destinationColour)
        {
            _iconColourChange?.Kill();
            _iconColourChange = DOVirtual.Color(iconImage.color, destinationColour, BackgroundTransitionDuration, value => iconImage.color = value);
        }

        private void OnDestroy()
        {
            _backgroundColourChange?.Kill();
            _iconColourChange?.Kill();
        }
    }
}
