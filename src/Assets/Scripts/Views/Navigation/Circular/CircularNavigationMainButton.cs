/*
 * Centre button of the circular menu. Its icon follows the navigation level, its disc tints on
 * hover, and it raises OnClick on pointer down, not on release. The level indexes the list built
 * in Awake, so NavigationLevel values 0, 1 and 2 must map to next, close and back. SetTheme has to
 * run before any pointer event, because the hover handlers read _currentTheme.
 */
using System;
using System.Collections.Generic;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Views.Navigation.List;
using Shapes;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BraviLor.Scripts.Views.Navigation.Circular
{
	public class CircularNavigationMainButton : MonoBehaviour, IListNavigationEventHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
	{
		public Action OnClick;
		[SerializeField] private Sprite imgNext;
		[SerializeField] private Sprite imgBack;
		[SerializeField] private Sprite imgClose;
		[SerializeField] private Image icon;
		[SerializeField] private Disc disc;
		private MenuTheme _currentTheme;
		private List<Sprite> _images;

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

			icon.sprite = _images[0];
		}

		public void SetRadius(float radius)
		{
			disc.Radius = radius;
		}

		public void SetTheme(MenuTheme menuTheme)
		{
			_currentTheme = menuTheme;
			disc.Color = menuTheme.Primary;
		}

		public void SetNavigationLevel(NavigationLevel level)
		{
			icon.sprite = _images[(int)level];
		}

		/// <summary>
		/// The click fires on press. Release only restores the colour.
		/// </summary>
		public void OnPointerDown(PointerEventData eventData)
		{
			OnClick?.Invoke();
		}

		/// <summary>
		/// Hover switches to the theme's Secondary colour, and exit or release returns to Primary.
		/// </summary>
		public void OnPointerEnter(PointerEventData eventData)
		{
			disc.Color = _currentTheme.Secondary;
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			disc.Color = _currentTheme.Primary;
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			disc.Color = _currentTheme.Primary;
		}
	}
}
