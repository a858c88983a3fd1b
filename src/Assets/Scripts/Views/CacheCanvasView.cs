/*
 * Shows the cache download screen by binding its status texts and progress bar to
 * CacheCanvasViewModel, then starts the download. When the download completes, it creates the
 * wall-mode canvas beneath itself and waits for that canvas's theme. It then fades out and
 * destroys itself.
 */
using DG.Tweening;
using BraviLor.Scripts.Core;
using BraviLor.Scripts.Services;
using BraviLor.Scripts.ViewModels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BraviLor.Scripts.Views
{
    using Peppermint.DataBinding;
    using DataBinding = Peppermint.DataBinding.Binding;
        
    /// <summary>
    /// Provides a user interface for the cache canvas.
    /// </summary>
    public class CacheCanvasView : View<CacheCanvasViewModel>
    {
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private RectTransform progressImage;
        [SerializeField] private TMP_Text statusMessage;
        [SerializeField] private TMP_Text statusDescription;
        [SerializeField] private WallModeCanvasView wallModeCanvasPrefab;

        /// <summary>
        /// Captured in Init before any progress arrives and used as the full-width reference for
        /// the bar.
        /// </summary>
        private Vector2 _initialProgressImageSize;
        private double _progress;
        
        public double Progress
        {
            set
            {
                _progress = value;
                // The bar width is progress times the initial width: 0.25 with an initial width of
                // 800 gives 200. The height is unchanged.
                progressImage.sizeDelta = new Vector2((float)(_progress * _initialProgressImageSize.x), _initialProgressImageSize.y);
            }
        }

        public string StatusMessage
        {   
            set => statusMessage.SetText(value);
        }
        
        public string StatusDescription
        {   
            set => statusDescription.SetText(value);
        }

        // Start is called before the first frame update
        private void Start()
        {
            IGetThemeService theme = ServiceLocator.Instance.GetThemeService;
            Init();
        }
        
        protected override async void Init(CacheCanvasViewModel canvasViewModel = null)
        {
            base.Init(canvasViewModel);
            
            _initialProgressImageSize = progressImage.sizeDelta;
            // The view subscribes and binds before ViewModel.Init runs, so early progress and
            // completion still reach it.
            ViewModel.DownloadCompleted += OnDownloadCompleted;
            
            CreateBindings();
            await ViewModel.Init();
        }

        protected override void CreateBindings()
        {
            // Binds view model properties by name to this view's write-only setters.
            Bindings.Add(new DataBinding(nameof(StatusMessage), this, nameof(StatusMessage)));
            Bindings.Add(new DataBinding(nameof(StatusDescription), this, nameof(StatusDescription)));
            Bindings.Add(new DataBinding(nameof(ViewModel.DownloadProgress), this, nameof(Progress)));
                
            base.CreateBindings();
        }

        private async void OnDownloadCompleted()
        {
            Transform wallModeCanvasTransform = transform.parent;
            WallModeCanvasView canvas = Instantiate(wallModeCanvasPrefab, wallModeCanvasTransform);
            // As the first sibling under the same parent, the new canvas is drawn behind this one
            // and is revealed as this one fades.
            canvas.transform.SetAsFirstSibling();
            // The fade begins only after the new canvas's theme has loaded.
            await canvas.LoadTheme();

            FadeOut();
        }

        private void FadeOut()
        {
            // Fades the group's alpha to 0 over half a second, then destroys the whole GameObject.
            canvasGroup.DOFade(0, 0.5f).OnComplete(() =>
            {
                Destroy(gameObject);
            });
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removes the subscription added in Init.
            ViewModel.DownloadCompleted -= OnDownloadCompleted;
        }

        private void OnApplicationQuit()
        {
            // Calls the view model's Destroy when the application quits.
            ViewModel.Destroy();
        }
    }
}
