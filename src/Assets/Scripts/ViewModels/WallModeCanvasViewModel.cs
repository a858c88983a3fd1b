/*
 * Loads the wall-mode navigation tree, theme and galleries for the active development, then
 * applies the theme's wall-mode colours to two named text styles. Init must be awaited before the
 * public fields are read. They are plain fields, so assigning them notifies no binding.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Models.Property;
using BraviLor.Scripts.Services;
using BraviLor.Scripts.Utilities;

namespace BraviLor.Scripts.ViewModels
{
    public class WallModeCanvasViewModel : ViewModel<WallModeCanvasViewModel>
    {
        public NavigationItem RootNavigationItem;
        public Theme Theme;
        public List<Gallery> Galleries;

        private readonly IGetMenuItemsService _getMenuItemsService;
        private readonly IGetThemeService _getThemeService;
        private readonly IGetGalleriesService _getGalleriesService;
        private readonly ApplicationViewModel _applicationViewModel;

        public WallModeCanvasViewModel(IGetMenuItemsService getMenuItemsService, IGetThemeService getThemeService,
            IGetGalleriesService getGalleriesService, ApplicationViewModel applicationViewModel)
        {
            _getMenuItemsService = getMenuItemsService;
            _getThemeService = getThemeService;
            _getGalleriesService = getGalleriesService;
            _applicationViewModel = applicationViewModel;
        }

        public async UniTask Init()
        {
            RootNavigationItem = await _getMenuItemsService.Get(_applicationViewModel.ActiveDevelopmentInfo);
            // The root node is forced to be a folder named "Root", whatever the service returned.
            RootNavigationItem.Type = NavigationItemType.Folder;
            RootNavigationItem.Name = "Root";
            
            // Only direct children get their Parent set here; deeper nodes are left untouched.
            foreach (NavigationItem item in RootNavigationItem.SubNodes)
            {
                item.Parent = RootNavigationItem;
            }
            
            Theme = await _getThemeService.Get(_applicationViewModel.ActiveDevelopmentInfo);
            Galleries = await _getGalleriesService.Get(_applicationViewModel.ActiveDevelopmentInfo);
            // Runs after the theme has loaded because it reads the WallModeTheme colours.
            ThemeUtility.UpdateTextColour("ContainerHeaderText", Theme.WallModeTheme.Secondary);
            ThemeUtility.UpdateTextColour("ContainerBodyText", Theme.WallModeTheme.Text);
        }
    }
}
