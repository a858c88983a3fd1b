/*
 * A vertical slider whose value from 0 to 1 is the foreground bar's height divided by the
 * background bar's height. Dragging adds the pointer's vertical movement to the bar height taken
 * when the drag began, clamps it to the background height, and reports the value through
 * OnValueChanged. Setting Value resizes the bar without raising the callback. Toggle switches
 * visibility with a short fade and cancels any fade still running from an earlier call.
 */
using System;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using BraviLor.Scripts.Models;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BraviLor.Scripts.Views
{
    public class ContainerVolumeTrack : MonoBehaviour, IPointerDownHandler, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        [SerializeField]
        private RectTransform background;
        [SerializeField]
        private RectTransform foreground;
        [SerializeField]
        private Image backgroundImage;
        [SerializeField]
        private Image foregroundImage;
        [SerializeField]
        private CanvasGroup canvasGroup;

        public Action<float> OnValueChanged;
        
        private bool _visible;
        private bool _dragging;
        private System.Threading.CancellationTokenSource _cancellationTokenSource;
        private float _totalDrag;
        
        public float Value
        {
            // Example: a foreground of 60 over a background of 200 reads as 0.3.
            get => foreground.sizeDelta.y / background.sizeDelta.y;
            set
            {
                // Clamp the value between 0 and 1
                value = Mathf.Clamp(value, 0, 1);
                
                // Calculate the new height of the foreground based on the background height and the provided value
                float newHeight = background.sizeDelta.y * value;
                
                // Update the foreground size
                foreground.sizeDelta = new Vector2(foreground.sizeDelta.x, newHeight);
            }
        }

        public void SetTheme(WallModeTheme wallModeTheme)
        {
            backgroundImage.color = wallModeTheme.ToolbarPrimary;
            foregroundImage.color = wallModeTheme.ToolbarSecondary;
        }
        
        public async void Toggle()
        {
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource = new System.Threading.CancellationTokenSource();
            
            if (_visible)
            {
                _visible = false;
                
                await AnimateOpacity(0, _cancellationTokenSource.Token);
                if (!_cancellationTokenSource.IsCancellationRequested) gameObject.SetActive(false);
            }
            else
            {
                _visible = true;
                // The object is activated before the fade-in, so the fade is visible.
                gameObject.SetActive(true);
                await AnimateOpacity(1, _cancellationTokenSource.Token);
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            _dragging = true;
            // The drag starts from the current bar height, so the bar moves with the pointer
            // rather than jumping to it.
            _totalDrag = foreground.sizeDelta.y;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            _dragging = false;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!_dragging) return;
            
            // Update the total drag by adding the change in y-coordinate
            _totalDrag += eventData.delta.y;

            // Clamp the total drag between 0 and backgroundHeight
            float clampedDrag = Mathf.Clamp(_totalDrag, 0, background.sizeDelta.y);

            // Calculate the new height of the foreground based on the clamped total drag
            float newHeight = clampedDrag;

            // Update the foreground size
            foreground.sizeDelta = new Vector2(foreground.sizeDelta.x, newHeight);
            
            // Raised on every drag event, with the value taken from the new heights.
            OnValueChanged?.Invoke(Value);
        }
        
        private async UniTask AnimateOpacity(float destination, System.Threading.CancellationToken cancellationToken)
        {
            // A 0.2 second fade on the CanvasGroup alpha.
            var tween = canvasGroup.DOFade(destination, 0.2f);
            await tween.ToUniTask(cancellationToken: cancellationToken);
        }

        private void OnDestroy()
        {
            // Cancels a fade that is still running when the track is destroyed.
            _cancellationTokenSource?.Cancel();
        }

        /// <summary>
        /// Empty, but implementing IPointerDownHandler still makes this object receive the
        /// pointer-down event.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
        }
    }
}
