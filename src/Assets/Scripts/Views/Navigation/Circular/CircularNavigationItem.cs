/*
 * One slice of a circular menu, drawn as a Shapes Disc arc. The parent menu sets its radius band
 * with SetRadius, its arc with SetAngles, and its colours with SetTheme. Show and Hide tween the
 * canvas alpha and the ring thickness together. On every thickness step ManualUpdate moves the
 * label content to the slice centre, so the content follows the growing slice. Select tints the
 * slice and, when the pointer is over it, raises OnSelected with the bound NavigationItem.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using BraviLor.Scripts.Models;
using Shapes;
using UnityEngine;
using UnityEngine.UI;

namespace BraviLor.Scripts.Views.Navigation.Circular
{
    public class CircularNavigationItem : MonoBehaviour
    {
        [SerializeField] private Disc slice;
        [SerializeField] private RectTransform content;
        [SerializeField] private Image sliceIcon;
        [SerializeField] private Text text;
        [SerializeField] private CanvasGroup canvasGroup;
        public Action<NavigationItem> OnSelected;

        private CircularFloatingNavigation _parent;
        private MenuTheme _menuTheme;

        private Color NormalColor => _menuTheme.Primary;
        private Color HighlightColor => _menuTheme.Secondary;

        /// <summary>
        /// The item reported by OnSelected.
        /// </summary>
        private NavigationItem _navigationItem;
        /// <summary>
        /// Radii from SetRadius, used when computing the content position.
        /// </summary>
        private float _innerRadius;
        private float _outerRadius;
        private float _start;
        /// <summary>
        /// Full band thickness that Show tweens up to.
        /// </summary>
        private float _thickness;
        /// <summary>
        /// Sweep stored by SetAngles.
        /// </summary>
        private float _centerAngle;

        public async UniTask Show(float duration, Ease easing, CancellationToken cancellationToken)
        {
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }

            // Starting from alpha 0 and thickness 0 makes every Show grow from nothing, even if
            // the slice was partly visible.
            canvasGroup.alpha = 0;
            slice.Thickness = 0;
            await Animate(duration, easing, true, cancellationToken);
            if (cancellationToken.IsCancellationRequested)
                return;
        }

        public async UniTask Hide(float duration, Ease easing, CancellationToken cancellationToken)
        {
            // A cancelled Hide returns before deactivating, so the object stays active.
            await Animate(duration, easing, false, cancellationToken);
            if (cancellationToken.IsCancellationRequested)
                return;

            gameObject.SetActive(false);
        }


        private async Task Animate(float duration, Ease easing, bool animateIn, CancellationToken cancellationToken)
        {
            float fadeDestination = animateIn ? 1 : 0;
            // Hiding tweens thickness to 0, and showing tweens it to the band width stored by
            // SetRadius.
            float thicknessDestination = animateIn ? _thickness : 0;

            // On cancellation the fade tween is killed.
            var canvasTween = canvasGroup.DOFade(fadeDestination, duration)
                .SetEase(easing)
                .ToUniTask(TweenCancelBehaviour.Kill, cancellationToken);

            // The tween starts from the current thickness, so a Hide that interrupts a Show
            // shrinks from the partial width.
            var thicknessTween = DOVirtual.Float(slice.Thickness, thicknessDestination, duration, (current =>
            {
                slice.Thickness = current;
                ManualUpdate();
            })).SetEase(easing).WithCancellation(cancellationToken);

            // Completes when both the fade and the thickness tween end.
            await UniTask.WhenAll(canvasTween, thicknessTween);
        }


        public void Select(bool isOver)
        {
            SetColor(isOver);
            // OnSelected fires only on entering, not on leaving.
            if (isOver) OnSelected?.Invoke(_navigationItem);
        }

        private void SetColor(bool selected)
        {
            slice.Color = selected ? HighlightColor : NormalColor;
        }

        /// <summary>
        /// Updates the center content's position.
        /// </summary>
        public void ManualUpdate()
        {
            var center = (Vector3)SliceCenter();
            // Depth is fixed at 89 rather than the zero z of the 2D centre.
            center.z = 89;
            content.transform.position = center;
        }

        public void ToggleIcon(bool state)
        {
            sliceIcon.gameObject.SetActive(state);
        }

        /// <summary>
        /// Determines the world position of the slice center, where the content is placed.
        /// </summary>
        private Vector2 SliceCenter()
        {
            // Get point
            var r = _innerRadius * _parent.iconDistance + _outerRadius;
            r /= 3.0f;

            // Account object transformation
            var tr = transform;
            // This is the length of the scale vector, so a unit scale (1,1,1) multiplies r by
            // about 1.73.
            var scale = tr.lossyScale.magnitude;
            r *= scale;

            var sum = (slice.AngRadiansStart * Mathf.Rad2Deg) + (slice.AngRadiansEnd * Mathf.Rad2Deg);

            // Rotation z minus the arc's middle angle. An arc from 0° to 90° gives a middle of
            // 45°.
            var ang = (tr.rotation.eulerAngles.z - (sum * 0.5f));
            // A negative angle about −forward equals a positive angle about forward, so 45° lands
            // up and right of the parent.
            var rotation = Quaternion.AngleAxis(ang, -Vector3.forward);

            var point = (Vector2)(rotation * new Vector3(r, 0));

            point += (Vector2)_parent.transform.position;
            return point;
        }

        public void SetRadius(float iR, float oR, CircularFloatingNavigation creator)
        {
            var thickness = oR - iR;

            // A hidden slice (thickness 0) stays at 0, and Show later tweens it to _thickness. A
            // visible slice takes the new width at once.
            if (slice.Thickness != 0)
                slice.Thickness = slice.Thickness != 0 ? thickness : 0;

            // Disc radius sits mid-band. Example: iR 50 and oR 150 give a thickness of 100 and a
            // radius of 100.
            slice.Radius = iR + thickness / 2;
            _thickness = thickness;
            _parent = creator;
            _innerRadius = iR;
            _outerRadius = oR;
        }

        public void SetAngles(float startAngle, float centerAngle)
        {
            slice.AngRadiansStart = startAngle * Mathf.Deg2Rad;
            // centerAngle is added to the start, so start 30 and centerAngle 60 give an arc ending
            // at 90°.
            slice.AngRadiansEnd = (startAngle + centerAngle) * Mathf.Deg2Rad;
            _centerAngle = centerAngle;
        }

        public void SetData(NavigationItem item)
        {
            _navigationItem = item;
            if (text != null)
                text.text = item.Name;

            // Items whose parent's LastVisited is this item start highlighted.
            if (item.Parent != null && item.Parent.LastVisited == item)
                SetColor(true);
        }

        public void SetTheme(MenuTheme currentTheme)
        {
            // A null theme leaves the current colours in place.
            if (currentTheme == null)
                return;
            _menuTheme = currentTheme;
            slice.Color = currentTheme.Primary;
            text.color = currentTheme.Text;
        }

        private void OnDestroy()
        {
            transform.DOKill();
            canvasGroup.DOKill();
        }
    }
}
