/*
 * Container view model that adds a bindable image asset to ContainerViewModel, notifying bound
 * views whenever ImageAsset is set.
 */
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Services;
using BraviLor.Scripts.Utilities;

namespace BraviLor.Scripts.ViewModels
{
    public class ImageContainerViewModel : ContainerViewModel
    {
        private CachedAsset _imageAsset;

        public CachedAsset ImageAsset
        {
            get => _imageAsset;
            set => SetProperty(ref _imageAsset, value);
        }

        public ImageContainerViewModel(ApplicationViewModel applicationViewModel, IGetThemeService getThemeService) :
            base(applicationViewModel, getThemeService)
        {
        }
    }
}
