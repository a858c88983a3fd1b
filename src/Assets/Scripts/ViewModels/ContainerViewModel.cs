/*
 * Supplies container views with a theme and with fixed size, angle and transition constants. The
 * constructor starts fetching the theme for the active development without awaiting it, so Theme
 * stays null until the fetch completes and SetProperty assigns it.
 */
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Services;
using Cysharp.Threading.Tasks;

using Debug = UnityEngine.Debug;

namespace BraviLor.Scripts.ViewModels
{
    public class ContainerViewModel : ViewModel<ContainerViewModel>
    { 
	    public const float ContainerOpenTransitionDuration = 0.1f;
	    public const float ContainerCloseTransitionDuration = 0.2f;
	    public const float ContainerFullscreenTransitionDuration = 0.3f;
	    public const float MinSize = 400f;
	    public const float MaxSize = 600f;
	    public const float SnapAngle = 5f;

        private Theme _theme;
        public Theme Theme
        {
	        get => _theme;
	        set => SetProperty(ref _theme, value);
        }
        
        public ContainerViewModel(ApplicationViewModel applicationViewModel, IGetThemeService getThemeService)
        {
	        // Fire-and-forget: construction returns before the theme arrives.
	        GetTheme(applicationViewModel, getThemeService).Forget();
        }

        private async UniTaskVoid GetTheme(ApplicationViewModel applicationViewModel, IGetThemeService getThemeService)
        {
	        Theme = await getThemeService.Get(applicationViewModel.ActiveDevelopmentInfo);
        }
    }
}
