/*
 * Exposes one scene-wide MenuController through Instance, which passes navigation items and menu
 * themes on to the floating list navigation it holds.
 */
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Views.Navigation.List;
using BraviLor.Scripts.ViewModels;
using UnityEngine;
using UnityEngine.Serialization;

namespace BraviLor.Scripts
{
    public class MenuController : MonoBehaviour
    {
        [FormerlySerializedAs("listFloatingNavigation")] public FloatingListNavigation floatingListNavigation;
        public static MenuController Instance { get; private set; }

        private void Awake()
        {
            // The first component to wake keeps Instance, and later ones never replace it.
            if(Instance == null)
                Instance = this;
        }

        public void SetNavigationItem(NavigationItem item)
        {
            floatingListNavigation.SetData(item);
        }

        public void SetTheme(MenuTheme theme)
        {
            floatingListNavigation.SetTheme(theme);
        }
    }
}
