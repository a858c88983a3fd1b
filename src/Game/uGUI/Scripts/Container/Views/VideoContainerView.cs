/*
 * A container that plays a video from a URL supplied through data binding. Assigning VideoUrl
 * opens the media. The container stays invisible until the player reports metadata. It is then
 * sized to the video's resolution within the view model's limits, kept on screen, and opened. The
 * Play toolbar button toggles playback, and the toolbar's volume control drives the player's
 * volume.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Peppermint.DataBinding;
using RenderHeads.Media.AVProVideo;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Models.Property;
using BraviLor.Scripts.Utilities;
using BraviLor.Scripts.ViewModels;
using BraviLor.Scripts.Views;
using BraviLor.Scripts.Views.Navigation;
using UnityEngine;
using UnityEngine.Events;

public class VideoContainerView : ContainerView
{
    public string VideoUrl
    {
        // Write-only: each assignment opens the URL at once, and the later MetaDataReady event
        // triggers sizing.
        set => mediaPlayer.OpenMedia(MediaPathType.AbsolutePathOrURL, value);
    }

    private Vector2 VideoResolution => new Vector2(mediaPlayer.Info.GetVideoWidth(), mediaPlayer.Info.GetVideoHeight());

    [SerializeField] 
    private MediaPlayer mediaPlayer;

    protected override void Awake()
    {
        base.Awake();

        // Hidden until OnMetaDataReady opens the container at the video's size.
        Opacity = 0;
        mediaPlayer.Events.AddListener(OnMediaEvents);

        { // CONTAINER ADD BUTTONS
            // Extra toolbar buttons this container needs, added in Awake before the toolbar is
            // built from this list.
            ButtonTypes.Add(ContainerToolbar.ButtonType.Volume);
            ButtonTypes.Add(ContainerToolbar.ButtonType.Play);
        }
    }

    protected override void OnButtonRelease(ContainerToolbar.ButtonType buttonType)
    {
        base.OnButtonRelease(buttonType);
        
        if (buttonType == ContainerToolbar.ButtonType.Play)
        {
            TogglePlayVideo();
        }
    }

    private void TogglePlayVideo()
    {
        var isPlaying = mediaPlayer.Control.IsPlaying();

        if (isPlaying)
        {
            mediaPlayer.Control.Pause();
        }
        else
        {
            mediaPlayer.Control.Play();
        }
        
        // Flips the button only when its state still equals the old playing state, so the button
        // ends matching the new playback state.
        if (toolbar.GetButtonState(ContainerToolbar.ButtonType.Play) == isPlaying)
            toolbar.ToggleButton(ContainerToolbar.ButtonType.Play);
    }
    
    protected override void AddBindings()
    {
        base.AddBindings();
        Bindings.Add(new Binding(nameof(VideoUrl), this, nameof(VideoUrl)));
    }
    
    private void OnMediaEvents(MediaPlayer player, MediaPlayerEvent.EventType eventType, ErrorCode errorCode)
    {
        if (eventType == MediaPlayerEvent.EventType.MetaDataReady)
        {
            OnMetaDataReady();
        }
    }
    
    private void OnMetaDataReady()
    {
        var newSize = VectorUtility.FitY(VideoResolution, ContainerViewModel.MinSize, ContainerViewModel.MaxSize);
        // The size comes from the video's aspect ratio within MinSize and MaxSize; the position is
        // clamped to the screen, then offset by half the new size.
        var newPosition = VectorUtility.ClampPosition(Position, newSize, Vector2.zero, VectorUtility.ScreenSize) + newSize * 0.5f;
        
        OpenContainer(newSize, newPosition).Forget();

        mediaPlayer.Control.SetVolume(VideoContainerViewModel.DefaultVolume);
        toolbar.SetVolume(mediaPlayer.Control.GetVolume());
        // Removing the handler before adding it keeps a single subscription when metadata arrives
        // again for a new URL.
        toolbar.VolumeChanged -= OnVolumeChanged;
        toolbar.VolumeChanged += OnVolumeChanged;
    }

    private void OnVolumeChanged(float volume)
    {
        // Using the volume control raises this container above the others.
        BringToFront();
        mediaPlayer.Control.SetVolume(volume);
    }
}
