/*
 * Container view that hosts a Vuplex canvas web view with back, forward and refresh toolbar
 * buttons. Setting TargetUrl, including through its data binding, loads the page once the web view
 * has initialised, with page scripts that report fullscreen changes and turn off text selection
 * and zooming. Messages from those scripts switch the container's fullscreen state, a focused text
 * field shows the on-screen keyboard, and touch gestures stop input from reaching the page while
 * they last.
 */
using System;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Peppermint.DataBinding;
using BraviLor.Scripts.ViewModels;
using UnityEngine;
using UnityEngine.UI;
using Vuplex.WebView;

namespace BraviLor.Scripts.Views
{
    public class WebContainerView : ContainerView
    {
        [SerializeField]
        private CanvasWebViewPrefab canvasWebViewPrefab;

        [SerializeField]
        private CanvasKeyboard canvasKeyboard;

        [SerializeField]
        private Image loadingImage;

        private string _targetUrl;
        public string TargetUrl
        {
            get => _targetUrl;
            // Every assignment starts a load, even when the value is unchanged.
            set { _targetUrl = value; LoadUrl(value); }
        }

        protected override void AddBindings()
        {
            base.AddBindings();
            // Binds the view model's TargetUrl to this property, so its setter calls LoadUrl.
            Bindings.Add(new Binding("TargetUrl", this, "TargetUrl"));
        }

        protected override void Awake()
        {
            base.Awake();
            canvasWebViewPrefab.Initialized += CanvasWebViewPrefabOnInitialized;
        }

        protected override void InstantiateToolbar()
        {
            // Added before the base builds the toolbar so these buttons are created with it.
            ButtonTypes.Add(ContainerToolbar.ButtonType.Back);
            ButtonTypes.Add(ContainerToolbar.ButtonType.Forward);
            ButtonTypes.Add(ContainerToolbar.ButtonType.Refresh);
            
            base.InstantiateToolbar();
        }

        protected override void OnButtonRelease(ContainerToolbar.ButtonType buttonType)
        {
            switch (buttonType)
            {
                case ContainerToolbar.ButtonType.Back:
                    OnBackButtonDown();
                    break;
                case ContainerToolbar.ButtonType.Forward:
                    OnForwardButtonDown();
                    break;
                case ContainerToolbar.ButtonType.Refresh:
                    OnRefreshButtonDown();
                    break;
                default:
                    base.OnButtonRelease(buttonType);
                    break;
            }
        }


        /// <summary>
        /// Handlers are attached here because WebView is only available after the prefab has
        /// initialised.
        /// </summary>
        private void CanvasWebViewPrefabOnInitialized(object sender, EventArgs e)
        {
            canvasWebViewPrefab.WebView.MessageEmitted += WebViewOnMessageEmitted;
            canvasWebViewPrefab.WebView.FocusedInputFieldChanged += WebViewOnFocusedInputFieldChanged;
            canvasWebViewPrefab.WebView.UrlChanged += WebViewOnUrlChanged;
        }

        private void WebViewOnUrlChanged(object sender, UrlChangedEventArgs e)
        {
                    // Adds the style script on every URL change; the CSS turns off text selection
                    // and content zooming.
                    canvasWebViewPrefab.WebView.PageLoadScripts.Add(@"
            var node = document.createElement('style'); node.innerHTML = 'html,body { -webkit-user-select:none; -ms-content-zooming: none;}';
            document.body.appendChild(node);
            ");

        }

        private void WebViewOnMessageEmitted(object sender, Vuplex.WebView.EventArgs<string> e)
        {

            // Only "Fullscreen" falls through to enter fullscreen, "NormalScreen" leaves it, and
            // other messages are ignored; the IsFullscreen checks keep the toggle from flipping
            // the wrong way.
            switch (e.Value)
            {
                case "Fullscreen":
                    break;
                case "NormalScreen":
                    if(IsFullscreen) ToggleFullscreen();
                    return;
                default:
                    return;
            }

            if(!IsFullscreen) ToggleFullscreen();
        }

        public override void OnGestureDown(System.Collections.Generic.List<Lean.Touch.LeanFinger> gestureFingers)
        {
            base.OnGestureDown(gestureFingers);
            // Page input is turned off during a gesture so the fingers do not click or scroll the
            // page; OnGestureUp turns it back on.
            canvasWebViewPrefab.ClickingEnabled = false;
            canvasWebViewPrefab.ScrollingEnabled = false;
            canvasWebViewPrefab.HoveringEnabled = false;
        }

        public override void OnGestureUp(System.Collections.Generic.List<Lean.Touch.LeanFinger> gestureFingers)
        {
            base.OnGestureUp(gestureFingers);
            canvasWebViewPrefab.ClickingEnabled = true;
            canvasWebViewPrefab.ScrollingEnabled = true;
            canvasWebViewPrefab.HoveringEnabled = true;
        }

        [ContextMenu("Back")]
        public async void OnBackButtonDown()
        {
            // Asks the web view asynchronously whether its history allows going back before doing
            // so.
            if (await canvasWebViewPrefab.WebView.CanGoBack()) canvasWebViewPrefab.WebView.GoBack();
        }

        [ContextMenu("Forward")]
        public async void OnForwardButtonDown()
        {
           if (await canvasWebViewPrefab.WebView.CanGoForward()) canvasWebViewPrefab.WebView.GoForward();
        }

        [ContextMenu("Refresh")]
        public void OnRefreshButtonDown()
        {
            canvasWebViewPrefab.WebView.Reload();
        }
        

        /// <summary>
        /// Fire-and-forget: shows the loading image, waits for initialisation, then registers the
        /// page scripts before loading so they run on this page.
        /// </summary>
        private async void LoadUrl(string url)
        {
            loadingImage.gameObject.SetActive(true);
            await canvasWebViewPrefab.WaitUntilInitialized();
            // Posts "Fullscreen" or "NormalScreen" to WebViewOnMessageEmitted whenever the page
            // enters or leaves fullscreen.
            canvasWebViewPrefab.WebView.PageLoadScripts.Add(@"
                addEventListener('fullscreenchange', () => {
                if (document.fullscreenElement)
                {
                    window.vuplex.postMessage('Fullscreen');
                }else
                {
                    window.vuplex.postMessage('NormalScreen');
                }
                
                });
            ");

            canvasWebViewPrefab.WebView.PageLoadScripts.Add(@"
            var node = document.createElement('style'); node.innerHTML = 'html,body { -webkit-user-select:none; -ms-content-zooming: none;}';
            document.body.appendChild(node);
            ");

            try
            {
                canvasWebViewPrefab.WebView.LoadUrl(url);
            }
            catch(Exception e)
            {
                
                Debug.Log(e);
                // Rethrowing skips the line below, so the loading image stays visible after a
                // failed call.
                throw;
            }
            
            // Hidden as soon as the load is requested, not when the page finishes.
            loadingImage.gameObject.SetActive(false);
        }

        private void WebViewOnFocusedInputFieldChanged(object sender, FocusedInputFieldChangedEventArgs e)
        {
            // Only plain text fields show the keyboard; any other focus type hides it.
            canvasKeyboard.gameObject.SetActive(e.Type == FocusedInputFieldType.Text);
        }
    }
}
