using System;
using BraviLor.Scripts.Models;

namespace BraviLor.Scripts.Views.Navigation
{
    /// <summary>
    /// Contract shared by navigation menus: theme, data and an item-opened event.
    /// </summary>
    public interface INavigationMenu
    {
        event Action<NavigationItem> ItemOpened;
        void SetTheme(MenuTheme menuTheme);
        void SetData(NavigationItem navigationItem);
    }
}
