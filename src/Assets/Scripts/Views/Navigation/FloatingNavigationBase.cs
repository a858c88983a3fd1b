/*
 * Base behaviour for a draggable floating menu that walks a tree of NavigationItem nodes. SetData
 * stores the current node and, unless the menu is closed, picks Root or SubMenu level from whether
 * that node has a parent. Each property setter calls its matching virtual hook, and a level change
 * also pulls the menu back inside the screen. Chosen folders open inside the menu, other items are
 * raised through ItemOpened, and the main button opens, closes or steps back up one level.
 * Dragging moves the RectTransform directly and, on release, the menu glides to a clamped
 * position.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BraviLor.Scripts.Views.Navigation
{
    public abstract class FloatingNavigationBase : MonoBehaviour, INavigationMenu, IDragHandler, IEndDragHandler, IBeginDragHandler
    {
        /// <summary>
        /// Raised for any chosen item whose Type is not Folder; folders are opened inside the menu
        /// instead.
        /// </summary>
        public event Action<NavigationItem> ItemOpened;
        /// <summary>
        /// Replaced on every ShowMenu and HideMenu call, and the previous source is cancelled
        /// first, so animations started with its token are stopped.
        /// </summary>
        protected CancellationTokenSource CancellationTokenSource;
        protected RectTransform _rectTransform; 

        private NavigationItem _navigationItem;
        private NavigationLevel _navigationLevel;
        private MenuTheme _currentTheme;
        /// <summary>
        /// Offset from the pointer to the anchored position, taken when a drag begins so the grab
        /// point stays under the finger.
        /// </summary>
        private Vector2 _dragDiff;
        private bool _interactable;

        protected abstract Vector2 Size { get; }
        protected abstract Vector2 Position { get; set; }

        protected bool Interacteble
        {
            get => _interactable;
            set => _interactable = value;
        }

        public NavigationLevel NavigationLevel
        {
            get => _navigationLevel;
            // A zero delta adds no inertia, so the menu only snaps back inside the screen for the
            // Size of its new level.
            private set
            {
                _navigationLevel = value;
                OnLevelChange(value);
                CheckScreenBounds(Vector2.zero);
            }
        }

        public MenuTheme CurrentTheme
        {
            get => _currentTheme;
            private set
            {
                _currentTheme = value;
                OnThemeChange(_currentTheme);
            }
        }

        public NavigationItem CurrentNavigationItem
        {
            get => _navigationItem;
            private set
            {
                _navigationItem = value;
                OnNavigationItemChange(_navigationItem);
            }
        }

        protected virtual void Awake()
        {
            Interacteble = true;
            _rectTransform = GetComponent<RectTransform>();
        }

        public virtual void SetData(NavigationItem navigationItem)
        {
            CurrentNavigationItem = navigationItem;
            // A closed menu keeps its Closed level, so loading data while hidden does not open it;
            // otherwise a node with no parent means Root.
            if(NavigationLevel != NavigationLevel.Closed) NavigationLevel = navigationItem.Parent == null ? NavigationLevel.Root : NavigationLevel.SubMenu;
        }

        public virtual void SetTheme(MenuTheme menuTheme)
        {
            CurrentTheme = menuTheme;
        }

        [ContextMenu("ShowMenu")]
        public virtual UniTask ShowMenu()
        {
            return ResetCancellationTokenSource();
        }
        
        [ContextMenu("HideMenu")]
        public virtual UniTask HideMenu()
        {
            return ResetCancellationTokenSource();
        }

        private UniTask ResetCancellationTokenSource()
        {
            CancellationTokenSource?.Cancel();
            CancellationTokenSource = new CancellationTokenSource();
            return UniTask.CompletedTask;
        }

        protected virtual void OnLevelChange(NavigationLevel level)
        {
        }

        protected virtual void OnThemeChange(MenuTheme currentTheme)
        {
        }

        protected virtual void OnNavigationItemChange(NavigationItem navigationItem)
        {
        }

        /// <summary>
        /// LastVisited is recorded only when the item is a direct child of the current node.
        /// </summary>
        protected virtual void OnNavigationItemDown(NavigationItem item)
        {
            if (CurrentNavigationItem.SubNodes.Contains(item)) CurrentNavigationItem.LastVisited = item;
            if (item.Type == NavigationItemType.Folder)
            {
                SetData(item);
                ShowMenu();
                return;
            }
            
            ItemOpened?.Invoke(item);
        }

        /// <summary>
        /// Ignored while Interacteble is false, which subclasses set during their show animation.
        /// Closed opens at Root, Root closes, and SubMenu loads the parent node, where SetData
        /// picks Root or SubMenu from that parent's own parent.
        /// </summary>
        protected virtual void OnNavigationMainButtonDown()
        {
            if (!Interacteble) return;
            
            switch (NavigationLevel)
            {
                case NavigationLevel.Closed:
                    ShowMenu();
                    NavigationLevel = NavigationLevel.Root;
                    break;
                case NavigationLevel.Root:
                    HideMenu();
                    NavigationLevel = NavigationLevel.Closed;
                    break;
                case NavigationLevel.SubMenu:
                    SetData(_navigationItem.Parent);
                    ShowMenu();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        public void OnBeginDrag(PointerEventData eventData)
        {
            _dragDiff = _rectTransform.anchoredPosition - eventData.position;
        }

        public void OnDrag(PointerEventData eventData)
        {
            _rectTransform.anchoredPosition = eventData.position + _dragDiff;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            Debug.Log($"{eventData.delta}:{eventData.position}");
            CheckScreenBounds(eventData.delta);
        }
        
        /// <summary>
        /// Fire-and-forget. The release delta is divided by Time.deltaTime and passed to
        /// VectorUtility.Inertia for an overshoot, added to the current position, then clamped to
        /// VectorUtility.ScreenSize using the full width and half the height of Size with a
        /// downward offset of half the height, and tweened there over 0.1 seconds.
        /// </summary>
        private async void CheckScreenBounds(Vector2 delta)
        {
            var offShoot = VectorUtility.Inertia(delta / Time.deltaTime, 0.1f);
            var position = _rectTransform.anchoredPosition + offShoot;
            var size = new Vector2(Size.x, Size.y / 2);
            var endPosition = VectorUtility.ClampPosition(position, size, new Vector2(0, -(Size / 2).y), VectorUtility.ScreenSize);
            
            await AnimateToPosition(endPosition, 0.1f);
        }
        
        private async UniTask AnimateToPosition(Vector2 destination, float duration, CancellationToken cancellationToken = default, Ease easing = Ease.InOutSine)
        {
            // Tweens through the Position property, so each subclass decides which value is moved;
            // the default easing is InOutSine.
            var tweener = DOVirtual.Vector3(Position, destination, duration, v => Position = v ).SetEase(easing);
            if (cancellationToken.IsCancellationRequested) return;
            // The Kill behaviour stops the tween if the token is cancelled during the wait.
            await tweener.ToUniTask(TweenCancelBehaviour.Kill, cancellationToken);
        }
    }
}
