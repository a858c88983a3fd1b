/*
 * Container view model that adds a bindable target URL to ContainerViewModel, notifying bound
 * views when it changes.
 */
using BraviLor.Scripts.Services;

namespace BraviLor.Scripts.ViewModels
{
    public class WebContainerViewModel : ContainerViewModel
    {
        private string _targetUrl;
        
        public string TargetUrl
        {
            get => _targetUrl;
            set => SetProperty(ref _targetUrl, value);
        }

        public WebContainerViewModel(ApplicationViewModel applicationViewModel, IGetThemeService getThemeService) :
            base(applicationViewModel, getThemeService)
        {
            
        }
    }
}
