/*
 * List-menu main button. It behaves like the circular one but tints a UI Image instead of a disc,
 * and it exposes a lazily cached RectTransform. The icon is chosen by casting NavigationLevel to
 * an index into the next, close and back list. OnClick fires on pointer down, and hover states
 * depend on SetTheme having set _currentTheme.
 */
using System;
using System.Collections.Generic;
using BraviLor.Scripts.Models;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BraviLor.Scripts.Views.Navigation.List
{
	public class ListNavigationMainButton : MonoBehaviour, IListNavigationEventHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
	{
		public Action OnClick;
		[SerializeField] private Sprite imgNext;
		[SerializeField] private Sprite imgBack;
		[SerializeField] private Sprite imgClose;
		[SerializeField] private Image image;
		[SerializeField] private Image icon;
		private RectTransform _rectTransform;
		private MenuTheme _currentTheme;
		private List<Sprite> _images;

		public RectTransform RectTransform
		{
			get
			{
				// The RectTransform is fetched on first use. The setter can replace it.
				if (_rectTransform == null)
					_rectTransform = GetComponent<RectTransform>();
				return _rectTransform;
			}
			set => _rectTransform = value;
		}

		private void Awake()
		{
			// This order must match NavigationLevel's numeric values, which SetNavigationLevel
			// uses as indexes.
			_images = new List<Sprite>()
			{
				imgNext,
				imgClose,
				imgBack
			};
			// Starts on the "next" icon until a level is set.
			icon.sprite = _images[0];
		}

		public void SetNavigationLevel(NavigationLevel level)
		{
			icon.sprite = _images[(int)level];
		}

		public void SetTheme(MenuTheme menuTheme)
		{
			_currentTheme = menuTheme;
			image.color = menuTheme.Primary;
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			OnClick?.Invoke();
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			// Hover switches to the theme's Secondary colour, and exit or release returns to
			// Primary.
			image.color = _currentTheme.Secondary;
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			image.color = _currentTheme.Primary;
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			image.color = _currentTheme.Primary;
		}
	}
}
