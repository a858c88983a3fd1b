/*
 * List-style floating menu that shows the children of the current NavigationItem as a column of
 * item views beside a main button. SetData hides every current view into a free pool, then builds
 * one view per child, reusing pooled views whose active flag is false before instantiating the
 * prefab. ShowMenu reveals the views from the middle outward with a delay between steps and blocks
 * the main button until it ends; HideMenu hides them all at once. Theme changes reach the button
 * and both active and pooled views, so reused views already match.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.ScriptableObjects;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BraviLor.Scripts.Views.Navigation.List
{
    public class FloatingListNavigation : FloatingNavigationBase
    {
        /// <summary>
        /// Sizes and spacing are read in Awake and by Size, so this must be assigned before Awake
        /// runs.
        /// </summary>
        public ListNavigationProperties properties;
        
        [SerializeField] 
        private FloatingListNavigationItem prefab;

        [SerializeField] 
        private ListNavigationMainButton mainButton;
        [SerializeField]
        private VerticalLayoutGroup verticalLayoutGroup;
        public TextMeshProUGUI txtTitle;
        
        private HorizontalLayoutGroup _horizontalLayoutGroup;
        private RectTransform _itemsContent;
        
        /// <summary>
        /// Views showing the current node's children, in SubNodes order; their count drives Size
        /// and ShowMenu.
        /// </summary>
        private readonly List<FloatingListNavigationItem> _navigationItemViews = new List<FloatingListNavigationItem>();
        
        /// <summary>
        /// Pool of hidden views; Hide clears their active flag so CreateNavigationItem can take
        /// them again.
        /// </summary>
        private readonly List<FloatingListNavigationItem> _freeNavigationItemViews = new List<FloatingListNavigationItem>();

        /// <summary>
        /// Closed uses the main button alone; open adds the content spacing plus one item width,
        /// and one item height per view. Example: button 80x80, spacing 10, item 200x50 and 4 views
        /// give 290x280.
        /// </summary>
        protected override Vector2 Size => NavigationLevel == NavigationLevel.Closed ? mainButton.RectTransform.sizeDelta : mainButton.RectTransform.sizeDelta + new Vector2(properties.contentSpacing + properties.ItemProperties.itemSize.x, properties.ItemProperties.itemSize.y * _navigationItemViews.Count);
        protected override Vector2 Position
        {
            get => _rectTransform.anchoredPosition;
            set => _rectTransform.anchoredPosition = value;
        }

        protected override void Awake()
        {
            base.Awake();
            _itemsContent = verticalLayoutGroup.GetComponent<RectTransform>();
   
            // The main button drives the open, close and back logic in the base class.
            mainButton.OnClick += OnNavigationMainButtonDown;
            mainButton.RectTransform.sizeDelta = properties.mainButtonSize;
            
            _horizontalLayoutGroup = GetComponent<HorizontalLayoutGroup>();
            _horizontalLayoutGroup.spacing = properties.contentSpacing;
            
            var itemsContentRect = verticalLayoutGroup.GetComponent<RectTransform>();
            // The item column is one item wide; each item view tweens its width to this parent
            // width when shown.
            itemsContentRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, properties.ItemProperties.itemSize.x);
            
            verticalLayoutGroup.spacing = properties.ItemProperties.itemSpacing;
        }

        private void Start()
        {
            // Syncs the button with the initial level, since no level setter has run yet.
            mainButton.SetNavigationLevel(NavigationLevel);
        }

        public override void SetData(NavigationItem navigationItem)
        {
            base.SetData(navigationItem);
            
            foreach (var itemView in _navigationItemViews)
            {
                // Unsubscribing before pooling keeps a reused view from calling the handler twice,
                // as CreateNavigationItem subscribes it again.
                itemView.OnClick -= OnNavigationItemDown;
                itemView.Hide();
                _freeNavigationItemViews.Add(itemView);
            }
            _navigationItemViews.Clear();
            
            foreach (var item in navigationItem.SubNodes)
            {
                var navigationItemView = CreateNavigationItem();
                navigationItemView.SetNavigationItem(item);
            }

            // Root nodes get no title; deeper nodes show their path, without the root's name.
            txtTitle.text = navigationItem.Parent != null ? GetNavigationTitle(navigationItem) : null;
        }
        
        private FloatingListNavigationItem CreateNavigationItem()
        {
            FloatingListNavigationItem item = null;
            for (var i = 0; i < _freeNavigationItemViews.Count; i++)
            {
                // Views still marked active are skipped; Hide clears the flag, so views pooled by
                // SetData can be taken.
                if (_freeNavigationItemViews[i].active) continue;
                item = _freeNavigationItemViews[i];
                _freeNavigationItemViews.Remove(item);
                break;
            }

            if (item == null)
            {
                item = Instantiate(prefab, verticalLayoutGroup.transform);
                // New views get the theme only if one is already set, since SetTheme reads its
                // colours.
                if (CurrentTheme != null) item.SetTheme(CurrentTheme);
                item.SetProperties(properties.ItemProperties);
            }
            
            item.OnClick += OnNavigationItemDown;
            _navigationItemViews.Add(item);
            return item;
        }

        public override async UniTask ShowMenu()
        {
            // Cancels the previous token so item tweens from an earlier show are killed before new
            // ones start.
            base.ShowMenu();

            // Views are revealed in mirrored pairs from the centre out. With 4 views midIndex is 1
            // and maxIndex 3, so 1 and 2 show, then 0 and 3; with 5 views index 2 shows alone,
            // then 1 and 3, then 0 and 4. With no views no loop runs; with 1 view only index 0
            // shows.
            int midIndex = (_navigationItemViews.Count / 2) - 1;
            int maxIndex = _navigationItemViews.Count - 1;
            // Blocks the main button until every step has been shown.
            Interacteble = false;
            if (_navigationItemViews.Count % 2 == 0)
            {
                for (int i = midIndex; i >= 0; i--)
                {
                    _navigationItemViews[i].Show(CancellationTokenSource.Token);
                    _navigationItemViews[maxIndex - i].Show(CancellationTokenSource.Token);

                    await UniTask.Delay(TimeSpan.FromSeconds(properties.ItemProperties.animationDelay));
                }
            }
            else
            {
                _navigationItemViews[midIndex+1].Show(CancellationTokenSource.Token);
                await UniTask.Delay(TimeSpan.FromSeconds(properties.ItemProperties.animationDelay));
                
                for (int i = midIndex; i >= 0; i--)
                {
                    _navigationItemViews[i].Show(CancellationTokenSource.Token);
                    _navigationItemViews[maxIndex - i].Show(CancellationTokenSource.Token);

                    await UniTask.Delay(TimeSpan.FromSeconds(properties.ItemProperties.animationDelay));
                }
            }

            Interacteble = true;
        }

        public override UniTask HideMenu()
        {
            base.HideMenu();

            Interacteble = false;
            if (_navigationItemViews.Count > 0)
            {
                foreach (var itemView in _navigationItemViews)
                {
                    itemView.Hide();
                }
            }

            Interacteble = true;

            return UniTask.CompletedTask;
        }

        protected override void OnThemeChange(MenuTheme currentTheme)
        {
            mainButton.SetTheme(currentTheme);
            foreach (var itemView in _navigationItemViews)
            {
                itemView.SetTheme(currentTheme);
            }
            foreach (var itemView in _freeNavigationItemViews)
            {
                itemView.SetTheme(currentTheme);
            }
        }

        protected override void OnLevelChange(NavigationLevel level)
        {
            mainButton.SetNavigationLevel(level);
        }

        /// <summary>
        /// Builds the path recursively and stops when the grandparent is null, so the root's name
        /// is left out. For C under B under root A the result is "B | C | ".
        /// </summary>
        private static string GetNavigationTitle(NavigationItem item)
        {
            string title = string.Empty;
            if (item.Parent.Parent != null)
            {
                title = GetNavigationTitle(item.Parent);
            }

            title = title + item.Name + " | ";

            return title;
        }
    }
}
