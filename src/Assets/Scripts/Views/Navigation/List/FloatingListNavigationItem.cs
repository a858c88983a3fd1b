/*
 * A single row of the list menu, bound to one NavigationItem, with component lookups cached on
 * first use. SetNavigationItem fills the label, places the row by the item's Order and marks it
 * active; Hide deactivates it and clears the flag so the owning menu can reuse it. Show plays a
 * width grow and fade-in tied to a cancellation token, and pointer events drive clicks and hover
 * colours from the current theme.
 */
using System;
using System.Threading;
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
    public class FloatingListNavigationItem : MonoBehaviour, IListNavigationEventHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public Action<NavigationItem> OnClick;
        /// <summary>
        /// True while the row is bound to an item; the menu only reuses rows where it is false.
        /// </summary>
        public bool active;
        private TextMeshProUGUI _name;
        private NavigationItem _navigationItem;
        private RectTransform _parentRectTransform;
        private RectTransform _rectTransform;
        private Image _image;
        private MenuTheme _currentTheme;

        private RectTransform ParentTransform
        {
            get
            {
                if (_parentRectTransform == null) _parentRectTransform = transform.parent.GetComponent<RectTransform>();
                return _parentRectTransform;
            }
        }


        public RectTransform RectTransform
        {
            get
            {
                if (_rectTransform == null) _rectTransform = GetComponent<RectTransform>();
                return _rectTransform;
            }
        }

        private Image Image
        {
            get
            {
                if (_image == null) _image = GetComponent<Image>();
                return _image;
            }
        }

        private TextMeshProUGUI Name
        {
            get
            {
                if (_name == null) _name = GetComponentInChildren<TextMeshProUGUI>();
                return _name;
            }
        }

        /// <summary>
        /// Starts both tweens without awaiting them, so the returned task completes at once;
        /// cancelling the token kills them. SetTheme must have been called first, as the theme's
        /// Primary colour is read here.
        /// </summary>
        public async UniTask Show(CancellationToken token)
        {
            gameObject.SetActive(true);

            // Width starts at zero and grows over 0.2 seconds to the parent column's width.
            RectTransform.sizeDelta = new Vector2(0, RectTransform.sizeDelta.y);
            RectTransform.DOSizeDelta(new Vector2(ParentTransform.sizeDelta.x, RectTransform.sizeDelta.y), 0.2f).ToUniTask(TweenCancelBehaviour.Kill, token);

            // The fade starts from the theme's Primary colour at zero alpha and rises to full
            // alpha over 0.2 seconds.
            Image.color = _currentTheme.Primary;
            Image.color = new Color(Image.color.r, Image.color.g, Image.color.b, 0);
            Image.DOFade(1, 0.2f).ToUniTask(TweenCancelBehaviour.Kill, token);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            active = false;
        }

        public void SetNavigationItem(NavigationItem item)
        {
            _navigationItem = item;
            if (Name != null) Name.text = _navigationItem.Name;

            // The sibling index under the vertical layout sets the row's place in the column.
            transform.SetSiblingIndex(item.Order);

            active = true;
        }

        public void SetTheme(MenuTheme theme)
        {
            _currentTheme = theme;
            Image.color = theme.Primary;
            if (Name != null) Name.color = theme.Text;
        }
        
        public void SetProperties(ListNavigationProperties.NavigationItemProperties properties)
        {
            RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, properties.itemSize.y);
            Name.margin = properties.textMargin;
        }

        /// <summary>
        /// Clicks fire on press, not on release.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            OnClick?.Invoke(_navigationItem);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Hover shows the Secondary colour; OnPointerExit restores Primary.
            Image.color = _currentTheme.Secondary;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            Image.color = _currentTheme.Primary;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
        }
    }
}
