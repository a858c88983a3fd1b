/*
 * Drives a movable UI panel: it grows open and fades in, shrinks closed and fades out, switches to
 * and from a full-screen layout, and responds to one-finger and two-finger touch. Two-finger
 * gestures are only added up in OnGestureActive, and LateUpdate then applies a share of the scale,
 * twist and drag totals each frame to Size, Angle and Position, so the panel eases after the
 * fingers. When a gesture ends, a fling tween runs and, in pixel-perfect mode, a delayed angle
 * snap follows. The snap is tied to _rotationCancellation, which the next gesture or a full-screen
 * toggle cancels. Init relies on the RectTransform, Image and CanvasGroup cached in Awake.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Lean.Touch;
using Peppermint.DataBinding;
using BraviLor.Scripts.Utilities;
using BraviLor.Scripts.Utilities.LeanTouchHelpers;
using BraviLor.Scripts.ViewModels;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace BraviLor.Scripts.Views
{
    public class ContainerView : View<ContainerViewModel>, IContainerLeanTouchHandler, IContainerEventHandler, IPointerDownHandler
    {
        /// <summary>
        /// When true, size and position are rounded to whole units on open, after a gesture and
        /// after a fling, and the angle snap after a gesture runs only in this mode.
        /// </summary>
        [SerializeField, HideInInspector]
        public bool pixelPerfect = true;
        [SerializeField]
        protected ContainerToolbar toolbar;
        public Action<ContainerView> OnClose;

        protected RectTransform RectTransform;
        /// <summary>
        /// Passed to the toolbar in InstantiateToolbar and read nowhere else, so subclasses can
        /// change it before Init runs.
        /// </summary>
        protected readonly List<ContainerToolbar.ButtonType> ButtonTypes = new List<ContainerToolbar.ButtonType>
        {
            ContainerToolbar.ButtonType.Close,
            ContainerToolbar.ButtonType.Fullscreen
        };

        private Image _background;
        private CanvasGroup _canvasGroup;
        /// <summary>
        /// Layout captured when entering full screen and restored by AnimateBackFromFullscreen; the
        /// angle is stored already snapped.
        /// </summary>
        private Vector2 _sizeCached;
        private Vector2 _positionCached;
        private float _angleCached;
        private bool _isFullscreen;
        /// <summary>
        /// Running totals of pinch scale, twist degrees and screen drag not yet applied to the
        /// panel; DampenGestureTranslations uses them up frame by frame.
        /// </summary>
        private bool _dampenGestures;
        private float _gestureScale;
        private float _gestureRotation;
        private Vector2 _gestureDrag;
        private Vector2 _velocity;
        /// <summary>
        /// Its token is given to the pending angle snap; after each Cancel it is replaced, because
        /// a cancelled source cannot be reset, so later snaps get a live token.
        /// </summary>
        private CancellationTokenSource _rotationCancellation = new CancellationTokenSource();
        
        private bool dampenGestures
        {
            get => _dampenGestures;
            // Both turning it on and turning it off clear the totals, so a new gesture starts from
            // zero and the rest of an ended gesture is dropped rather than applied.
            set
            {
                _gestureScale = 0;
                _gestureRotation = 0;
                _gestureDrag = Vector2.zero;
                _dampenGestures = value;
            }
        }
        /// <summary>
        /// Write-only target for the Theme binding; only the wall-mode primary colour is used, as
        /// the background colour.
        /// </summary>
        public Models.Theme Theme
        {
            set => BackgroundColour = value.WallModeTheme.Primary;
        }

        public Color BackgroundColour
        {
            get => _background.color;
            set => _background.color = value;
        }
        public bool IsFullscreen
        {
            get => _isFullscreen;
            set
            {
                _isFullscreen = value;

                // Entering full screen raises the panel above its siblings; leaving it does not
                // change the order.
                if (value) BringToFront();
            }
        }
        public Vector2 Size
        {
            get => RectTransform.sizeDelta;
            set
            {
                RectTransform.sizeDelta = value;
                // Called on every write, including each tween step and each damped gesture frame,
                // so overrides should stay cheap.
                OnSizeChange(value);
            }
        }

        protected virtual void OnSizeChange(Vector2 size)
        {
        }

        public Vector2 Position
        {
            get => RectTransform.anchoredPosition;
            set
            {
                RectTransform.anchoredPosition = value;
                OnPositionChange(value);
            }
        }

        protected virtual void OnPositionChange(Vector2 value)
        {
        }

        public float Angle
        {
            // Unity reports euler angles in the range 0 to 360, so setting -30 reads back as 330.
            get => RectTransform.rotation.eulerAngles.z;
            set => RectTransform.rotation = Quaternion.Euler(0f, 0f, value);
        }

        public float Opacity
        {
            get => _canvasGroup.alpha;
            set => _canvasGroup.alpha = value;
        }
        public Vector2 PivotPoint
        {
            get => RectTransform.pivot;
            set => RectTransformUtilityExtension.SetPivot(RectTransform, value);
        }

        protected virtual void Awake()
        {
            // The GameObject must have all three components; the layout properties, Opacity and
            // the theme binding all use these fields.
            RectTransform = GetComponent<RectTransform>();
            _background = GetComponent<Image>();
            _canvasGroup = GetComponent<CanvasGroup>();
        }

        public void Init(ContainerViewModel viewModel = null)
        {
            // Order matters: base setup, then bindings, then the toolbar, which reads
            // ViewModel.Theme.
            base.Init(viewModel);
            CreateBindings();
            InstantiateToolbar();
        }

        protected override void CreateBindings()
        {
            Bindings.Add(new Binding(nameof(Theme), this, nameof(Theme)));

            // Subclass bindings are added before base.CreateBindings runs, so the base call sees
            // the full Bindings list.
            AddBindings();
            base.CreateBindings();
        }

        protected virtual void AddBindings()
        {
        }

        protected virtual void InstantiateToolbar()
        {
            toolbar.Init(ButtonTypes, ViewModel.Theme.WallModeTheme);
            toolbar.ButtonPressed += OnButtonPress;
            // Both handlers are removed again in OnDestroy.
            toolbar.ButtonReleased += OnButtonRelease;
        }

        protected virtual void OnButtonPress(ContainerToolbar.ButtonType buttonType)
        {
            // Any press raises the panel; the button's action itself runs on release.
            BringToFront();
        }

        protected virtual void OnButtonRelease(ContainerToolbar.ButtonType buttonType)
        {
            switch (buttonType)
            {
                case ContainerToolbar.ButtonType.Close:
                    OnCloseButton();
                    break;
                case ContainerToolbar.ButtonType.Fullscreen:
                    ToggleFullscreen();
                    break;
            }
        }

        public void BringToFront()
        {
            transform.SetAsLastSibling();
        }

        public virtual async UniTaskVoid OpenContainer(Vector2 size, Vector2 position)
        {
            if (pixelPerfect)
            {
                size = size.RoundToInt();
                position = position.RoundToInt();
            }

            // The panel starts at zero size with a centre pivot, so the size tween grows it
            // outward from its middle around the given position while the opacity tween fades it
            // in.
            Size = Vector2.zero;
            Position = position;
            PivotPoint = VectorUtility.CenterPivot;
            await UniTask.WhenAll(
                AnimateToOpacity(1f, 0.05f, default, Ease.OutQuad),
                AnimateToSize(size, ContainerViewModel.ContainerOpenTransitionDuration, default, Ease.OutQuad)
            );
            // After both tweens, the pivot goes back to zero and Size is set exactly to the
            // target, so the final size does not depend on the last tween step.
            PivotPoint = Vector2.zero;
            Size = size;
        }

        public virtual async UniTaskVoid CloseContainer()
        {
            PivotPoint = VectorUtility.CenterPivot;
            // Shrinks to 1x1 about the centre while fading out, then destroys the object;
            // OnDestroy then kills any tweens still aimed at this view.
            await UniTask.WhenAll(
                AnimateToOpacity(0, 0.05f, default, Ease.OutQuad),
                AnimateToSize(Vector2.one, ContainerViewModel.ContainerCloseTransitionDuration, default, Ease.OutQuad)
            );
            Destroy(gameObject);
        }

        public void ToggleFullscreen()
        {
            // The toolbar is told the new state first, before either branch runs.
            toolbar.ToggleFullscreen(!_isFullscreen);

            if (IsFullscreen)
            {
                AnimateBackFromFullscreen().Forget();
            }
            else
            {
                // Entering: a pending angle snap is cancelled so it cannot fight the full-screen
                // tween.
                _rotationCancellation.Cancel();
                _rotationCancellation = new CancellationTokenSource();
                PivotPoint = VectorUtility.CenterPivot;
                // The flag is set at once, so touch input is ignored during the tween, and the
                // current layout is cached for the way back.
                IsFullscreen = true;
                _sizeCached = Size;
                _positionCached = Position;
                // The stored angle is snapped, so leaving full screen returns to the snapped
                // angle, not the exact earlier one.
                _angleCached = RectTransformUtilityExtension.SnapAngle(Angle);
                AnimateToFullscreen().Forget();
            }
        }

        private async UniTaskVoid AnimateToFullscreen()
        {
            // With the centre pivot set in ToggleFullscreen, the target position is half of
            // ScreenSize; for example, a 1920x1080 screen gives position (960, 540) and size
            // (1920, 1080).
            await UniTask.WhenAll(
                AnimateToSize(VectorUtility.ScreenSize, ContainerViewModel.ContainerFullscreenTransitionDuration, default, Ease.OutQuad),
                AnimateToAngle(0, ContainerViewModel.ContainerFullscreenTransitionDuration, default, Ease.OutQuad),
                AnimateToPosition(VectorUtility.ScreenSize * 0.5f, ContainerViewModel.ContainerFullscreenTransitionDuration, default, Ease.OutQuad)
            );
        }

        private async UniTaskVoid AnimateBackFromFullscreen()
        {
            await UniTask.WhenAll(
                AnimateToSize(_sizeCached, ContainerViewModel.ContainerFullscreenTransitionDuration, default, Ease.OutQuad),
                AnimateToAngle(_angleCached, ContainerViewModel.ContainerFullscreenTransitionDuration, default, Ease.OutQuad),
                AnimateToPosition(_positionCached, ContainerViewModel.ContainerFullscreenTransitionDuration, default, Ease.OutQuad)
            );
            // The flag is cleared only after the return tween, so touch input stays blocked until
            // the panel is back in place; only then does the pivot return to zero.
            IsFullscreen = false;
            PivotPoint = Vector2.zero;
        }

        public virtual void OnFingerUpdate(LeanFinger finger, ILeanTouchHandler.State fingerState)
        {
            // If in fullscreen, ignore the finger
            if (IsFullscreen || finger.BubbleUps) return;

            switch (fingerState)
            {
                case ILeanTouchHandler.State.Down:
                    OnFingerDown(finger);
                    break;
                case ILeanTouchHandler.State.Active:
                    OnFingerActive(finger);
                    break;
                case ILeanTouchHandler.State.Up:
                    OnFingerUp(finger);
                    break;
            }
        }
        public virtual void OnFingerDown(LeanFinger finger)
        {
            // On container down, always make sure it is in front
            BringToFront();
        }

        public virtual void OnFingerActive(LeanFinger finger)
        {
        }

        public virtual void OnFingerUp(LeanFinger finger)
        {
        }
        
        public virtual void OnGestureUpdate(List<LeanFinger> gestureFingers, ILeanTouchHandler.State gestureState)
        {
            // If fullscreen, don't handle gestures
            if (IsFullscreen) return;
            
            switch (gestureState)
            {
                case ILeanTouchHandler.State.Down:
                    OnGestureDown(gestureFingers);
                    break;
                case ILeanTouchHandler.State.Active:
                    OnGestureActive(gestureFingers);
                    break;
                case ILeanTouchHandler.State.Up:
                    OnGestureUp(gestureFingers);
                    break;
            }
        }
        public virtual void OnGestureDown(List<LeanFinger> gestureFingers)
        {
            // On container down always make sure it is in front
            BringToFront();
            // Turning damping on clears the totals left from any earlier gesture.
            dampenGestures = true;
            // Stops a snap still waiting from the last gesture, so the panel does not turn while
            // it is held.
            _rotationCancellation.Cancel();
            _rotationCancellation = new CancellationTokenSource();
            // The pivot is zeroed first, so the local point below is measured from the rect's
            // corner and localPoint / Size gives a 0..1 pivot; for example, size (400, 200) and a
            // local point of (100, 50) give pivot (0.25, 0.25), so pinch and twist act around the
            // fingers.
            PivotPoint = Vector2.zero;
            // The local point where the two fingers were first pressed down
            var screenPoint = LeanGesture.GetScreenCenter(gestureFingers).RoundToInt();
            RectTransformUtility.ScreenPointToLocalPointInRectangle(RectTransform, screenPoint, Camera.main,
                out var localPoint);
            PivotPoint = localPoint / Size;
        }
        
        public virtual void OnGestureActive(List<LeanFinger> gestureFingers)
        {
            // A pinch scale of 1 means no change, so subtracting 1 gives signed growth; 1.02
            // becomes 0.02.
            float pinchScale = LeanGesture.GetPinchScale(gestureFingers) - 1;
            float twistDegrees = LeanGesture.GetTwistDegrees(gestureFingers);
            Vector2 screenDelta = LeanGesture.GetScreenDelta(gestureFingers);
            // Running as a coroutine sadly cannot synchronise the frames whilst keeping legacy animation style
            _gestureScale += pinchScale;
            _gestureRotation += twistDegrees;
            _gestureDrag += screenDelta;
        }

        public virtual void OnGestureUp(List<LeanFinger> gestureFingers)
        {
            // Damping is turned off and the remaining totals cleared, so the fling and snap below
            // take over from the fingers.
            dampenGestures = false;
            PivotPoint = Vector2.zero;
            var screenDelta = LeanGesture.GetScreenDelta(gestureFingers);

            if (pixelPerfect) Size = Size.RoundToInt();
            // The last frame's finger delta becomes a 0.1 second fling.
            EndContainerDrag(screenDelta, 0.1f).Forget();
            // Uses the current token, so the next gesture or a full-screen toggle can cancel the
            // snap.
            EndContainerRotate(rotationCancellation: _rotationCancellation.Token).Forget();
        }

        protected virtual void LateUpdate()
        {
            DampenGestureTranslations();
        }

        private void DampenGestureTranslations()
        {
            if (!dampenGestures) return;
            // The share of each remaining total to apply this frame, from a rate of 15 and the
            // frame time.
            var dampenFactor = MathUtility.DampenFactor(15, Time.deltaTime);

            // Scale
            if (_gestureScale != 0)
            {
                // Example: a total of 0.2 and a factor of 0.25 give current 0.15 and multiply
                // 1.05, so Size grows by 5% and 0.15 is left for later frames.
                var current = Mathf.Lerp(_gestureScale, 0, dampenFactor);
                var multiply = 1 + _gestureScale - current;
                // The scaled size is passed to FitY with the view model's MinSize and MaxSize.
                Size = (Size * multiply).FitY(ContainerViewModel.MinSize, ContainerViewModel.MaxSize);
                _gestureScale = current;
            }

            // Rotation
            if (_gestureRotation != 0)
            {
                // Example: 40 degrees left and a factor of 0.25 give current 30, so Angle turns by
                // 10 this frame.
                var current = Mathf.Lerp(_gestureRotation, 0, dampenFactor);
                Angle += _gestureRotation - current;
                _gestureRotation = current;
            }

            // Drag
            if (_gestureDrag == Vector2.zero) return;
            // Example: a drag of (100, 0) and a factor of 0.25 move Position by (25, 0) and leave
            // (75, 0).
            var currentScreenDrag = Vector2.Lerp(_gestureDrag, Vector2.zero, dampenFactor);
            Position += _gestureDrag - currentScreenDrag;
            _gestureDrag = currentScreenDrag;
        }

        #region Animation

        public async UniTask AnimateToSize(Vector2 destination, float duration,
            CancellationToken cancellationToken = default, Ease easing = Ease.InOutSine)
        {
            // The tween writes through the Size setter, so OnSizeChange runs on every step;
            // SetTarget(this) lets DOKill in OnDestroy stop it.
            var tweener = DOVirtual.Vector3(Size, destination, duration, value => Size = value);
            await tweener.SetEase(easing).SetTarget(this).ToUniTask(cancellationToken: cancellationToken);
        }

        public async UniTask AnimateToPosition(Vector2 destination, float duration,
            CancellationToken cancellationToken = default, Ease easing = Ease.InOutSine)
        {
            var tweener = DOVirtual.Vector3(Position, destination, duration, value => Position = value);
            await tweener.SetEase(easing).SetTarget(this).ToUniTask(cancellationToken: cancellationToken);
        }

        public async UniTask AnimateToAngle(float destination, float duration,
            CancellationToken cancellationToken = default, Ease easing = Ease.InOutSine)
        {
            // The end value comes from ClosestDestinationDegrees, given the destination and the
            // current angle, rather than from the raw destination.
            var tweener = DOVirtual.Float(Angle, RectTransformUtilityExtension.ClosestDestinationDegrees(destination, Angle),
                duration, value => Angle = value);

            await tweener.SetEase(easing).SetTarget(this).ToUniTask(cancellationToken: cancellationToken);
        }

        public async UniTask AnimateToOpacity(float destination, float duration,
            CancellationToken cancellationToken = default, Ease easing = Ease.OutQuad)
        {
            var tweener = DOVirtual.Float(_canvasGroup.alpha, destination, duration, value => _canvasGroup.alpha = value);
            await tweener.SetEase(easing).SetTarget(this).ToUniTask(cancellationToken: cancellationToken);
        }

        #endregion

        #region Event Handling

        private void OnCloseButton()
        {
            // The view only reports the request; closing is left to whoever handles OnClose.
            OnClose.Invoke(this);
        }

        #endregion

        #region GestureHandling

        private async UniTaskVoid EndContainerRotate(float duration = .5f, float delay = .5f, CancellationToken rotationCancellation = default)
        {
            if (pixelPerfect)
            {
                // Waits for the delay, then checks the token again after each await so that a
                // cancelled run stops before it touches the pivot or angle.
                await UniTask.Delay(TimeSpan.FromSeconds(delay), false, PlayerLoopTiming.Update, rotationCancellation);
                if (rotationCancellation.IsCancellationRequested) return;
                
                // If we called destroy and it got to this point, stop
                PivotPoint = VectorUtility.CenterPivot;
                // The angle snaps about the centre pivot, and the pivot then returns to zero for
                // the position clamp.
                await AnimateToAngle(RectTransformUtilityExtension.SnapAngle(Angle), duration, rotationCancellation, Ease.InOutCirc);
                if (rotationCancellation.IsCancellationRequested) return;
                PivotPoint = Vector2.zero;
                // Clamps the current position, which corrects a panel that now sticks out past the
                // screen edge after the snap.
                await ConstrainPosition(Position, 0.1f);
            }
        }

        private async UniTaskVoid EndContainerDrag(Vector2 delta, float duration = .1f)
        {
            // The last frame's delta divided by the frame time gives a velocity, and Inertia turns
            // it into extra travel over the duration.
            Vector2 offShoot = (delta / Time.deltaTime).Inertia(duration);
            Vector2 destination = Position + offShoot;
            
            if (pixelPerfect) destination = destination.RoundToInt();
            
            await ConstrainPosition(destination, duration);
        }

        private async UniTask ConstrainPosition(Vector2 position, float duration)
        {
            // Calculate size with rotation
            Vector2 size = RectTransform.rotation * Size;
            // The rotated size and the rectangle from zero to ScreenSize are passed to
            // ClampPosition, and the panel tweens to the result.
            Vector2 endPosition = VectorUtility.ClampPosition(position, size, Vector2.zero, VectorUtility.ScreenSize);
            await AnimateToPosition(endPosition, duration, easing: Ease.OutCirc);
        }

        #endregion

        /// <summary>
        /// The body is empty, but by implementing IPointerDownHandler this object still receives
        /// the pointer-down event from the EventSystem.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removes the toolbar handlers, cancels and then disposes the rotation source, and
            // kills this view's tweens without jumping them to their end values.
            toolbar.ButtonPressed -= OnButtonPress;
            toolbar.ButtonReleased -= OnButtonRelease;
            _rotationCancellation.Cancel();
            _rotationCancellation.Dispose();
            this.DOKill(false);
        }
    }
}
