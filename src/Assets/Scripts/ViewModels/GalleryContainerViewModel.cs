/*
 * Adds a gallery title and a list of navigation items to the container view model, both set
 * through SetProperty; construction starts the same theme fetch as its base.
 */
using System.Collections.Generic;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Services;

namespace BraviLor.Scripts.ViewModels
{
    public class GalleryContainerViewModel : ContainerViewModel
    {
        private string _galleryTitle;
        public string GalleryTitle
        {
            get { return _galleryTitle; }
            set { SetProperty(ref _galleryTitle, value); }
        }
        
        /// <summary>
        /// Starts as an empty list, so it is non-null until something assigns it.
        /// </summary>
        private List<NavigationItem> _navigationItems = new List<NavigationItem>();
        public List<NavigationItem> NavigationItems
        {
            get { return _navigationItems; }
            set { SetProperty(ref _navigationItems, value); }
        }

        public GalleryContainerViewModel(ApplicationViewModel applicationViewModel, IGetThemeService getThemeService) 
            : base(applicationViewModel, getThemeService)
        {
        }
    }
}
