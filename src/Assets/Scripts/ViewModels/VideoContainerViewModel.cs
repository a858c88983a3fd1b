/*
 * Container view model that adds a bindable video URL and a shared default volume constant to
 * ContainerViewModel.
 */
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Services;

namespace BraviLor.Scripts.ViewModels
{
    public class VideoContainerViewModel : ContainerViewModel
    {
        public const float DefaultVolume = 0.1f;
        
        private string _videoUrl;
        
        /// <summary>
        /// Setting VideoUrl notifies bound views through SetProperty.
        /// </summary>
        public string VideoUrl
        {
            get => _videoUrl;
            set => SetProperty(ref _videoUrl, value);
        }

        public VideoContainerViewModel(ApplicationViewModel applicationViewModel, IGetThemeService getThemeService) :
            base(applicationViewModel, getThemeService)
        {
            
        }
    }
}
