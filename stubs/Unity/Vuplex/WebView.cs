// Stand-in for Vuplex 3D WebView (Vuplex.WebView; AuthRequestedEventArgs is the project's own file in src/): no browser runs. A web view keeps
// its url and history (LoadUrl, GoBack, GoForward, Reload act on them) and raises the events; MockWebView.EmitMessage and FocusInputField
// stand in for the page posting a message and a text field taking focus.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Vuplex.WebView
{
    public class EventArgs<T> : EventArgs
    {
        public readonly T Value;
        public EventArgs(T value) => Value = value;
    }

    public class UrlChangedEventArgs : EventArgs
    {
        public readonly string Url;
        public UrlChangedEventArgs(string url) => Url = url;
    }

    public enum FocusedInputFieldType { Text, IFrame, None }

    public class FocusedInputFieldChangedEventArgs : EventArgs
    {
        public readonly FocusedInputFieldType Type;
        public FocusedInputFieldChangedEventArgs(FocusedInputFieldType type) => Type = type;
    }

    public interface IWebView
    {
        string Url { get; }
        List<string> PageLoadScripts { get; }
        event EventHandler<EventArgs<string>> MessageEmitted;
        event EventHandler<UrlChangedEventArgs> UrlChanged;
        event EventHandler<FocusedInputFieldChangedEventArgs> FocusedInputFieldChanged;
        void LoadUrl(string url);
        Task<bool> CanGoBack();
        Task<bool> CanGoForward();
        void GoBack();
        void GoForward();
        void Reload();
    }

    public class MockWebView : IWebView
    {
        public readonly List<string> History = new();
        public int HistoryIndex { get; private set; } = -1;
        public int LoadCount { get; private set; }
        public string Url => HistoryIndex < 0 ? null : History[HistoryIndex];
        public List<string> PageLoadScripts { get; } = new();
        public event EventHandler<EventArgs<string>> MessageEmitted;
        public event EventHandler<UrlChangedEventArgs> UrlChanged;
        public event EventHandler<FocusedInputFieldChangedEventArgs> FocusedInputFieldChanged;

        public void LoadUrl(string url)
        {
            History.RemoveRange(HistoryIndex + 1, History.Count - HistoryIndex - 1);
            History.Add(url);
            Go(History.Count - 1);
        }

        public Task<bool> CanGoBack() => Task.FromResult(HistoryIndex > 0);
        public Task<bool> CanGoForward() => Task.FromResult(HistoryIndex < History.Count - 1);
        public void GoBack() { if (HistoryIndex > 0) Go(HistoryIndex - 1); }
        public void GoForward() { if (HistoryIndex < History.Count - 1) Go(HistoryIndex + 1); }
        public void Reload() { if (HistoryIndex >= 0) LoadCount++; }

        void Go(int index)
        {
            HistoryIndex = index;
            LoadCount++;
            UrlChanged?.Invoke(this, new UrlChangedEventArgs(Url));
        }

        // Stand-in: the page posts a message (window.vuplex.postMessage) / a text field gains (true) or loses (false) the focus.
        public void EmitMessage(string message) => MessageEmitted?.Invoke(this, new EventArgs<string>(message));
        public void FocusInputField(bool focused) => FocusedInputFieldChanged?.Invoke(this, new FocusedInputFieldChangedEventArgs(focused ? FocusedInputFieldType.Text : FocusedInputFieldType.None));
    }

    public class CanvasWebViewPrefab : MonoBehaviour
    {
        public string InitialUrl;
        public bool ClickingEnabled = true, ScrollingEnabled = true, HoveringEnabled = true;
        public IWebView WebView { get; private set; }
        public event EventHandler Initialized;
        TaskCompletionSource<bool> _initialized;

        public Task WaitUntilInitialized() => (_initialized ??= new TaskCompletionSource<bool>()).Task;

        // As Vuplex's prefab, it makes its web view when it starts.
        void Start()
        {
            WebView = new MockWebView();
            if (!string.IsNullOrEmpty(InitialUrl)) WebView.LoadUrl(InitialUrl);
            Initialized?.Invoke(this, EventArgs.Empty);
            (_initialized ??= new TaskCompletionSource<bool>()).TrySetResult(true);
        }
    }

    public class CanvasKeyboard : MonoBehaviour
    {
    }
}
