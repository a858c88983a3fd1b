/*
 * Video form of plot detail media, playing a cached asset through an AVPro MediaPlayer. LoadMedia
 * opens the asset's cached URL and waits frame by frame until the player can play or reports an
 * error. When metadata arrives, both aspect ratio fitters take the video's width-to-height ratio.
 * A single tap toggles play and pause with a short icon pulse, while a second tap within half a
 * second raises OnClick and pauses.
 */
using System;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using RenderHeads.Media.AVProVideo;
using BraviLor.Scripts.Models;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BraviLor.Scripts.Views
{
    public class PlotDetailVideo : PlotDetailMedia
    {

        [SerializeField]
        private MediaPlayer mediaPlayer;

        [SerializeField]
        private RectTransform videoRectTransform;
        [SerializeField]
        private AspectRatioFitter aspectRatioFitter;
        [SerializeField]
        private AspectRatioFitter bgAspectRatioFitter;
        [SerializeField] 
        private CanvasGroup playButton;
        [SerializeField] 
        private CanvasGroup pauseButton;

        private CachedAsset _asset;
        /// <summary>
        /// Time of the last single tap; it starts at DateTime's default value, so the first tap is
        /// always single.
        /// </summary>
        private DateTime _timeAtLastClick;

        /// <summary>
        /// The setter discards the value.
        /// </summary>
        public override Color mediaBackgroundColour { set{} }
        public override Action<CachedAsset> OnClick { get; set; }
        
        public bool IsPlaying => mediaPlayer.Control.IsPlaying();

        public override float HorizontalAlignment
        {
            get
            {
                return videoRectTransform.pivot.x;
            }
            set
            {
                // The alignment is stored as the pivot's x, clamped to the 0 to 1 range.
                videoRectTransform.pivot = new Vector2(Mathf.Clamp01(value), videoRectTransform.pivot.y);
            }
        }

        private void Awake()
        {
            mediaPlayer.Events.AddListener(OnMediaEvents);
        }


        public async override UniTask LoadMedia(CachedAsset asset)
        {
            _asset = asset;

            // Opened without autoplay; playback starts only from PlayVideo.
            mediaPlayer.OpenMedia(MediaPathType.AbsolutePathOrURL, asset.CachedUrl, false);

            // Also returns on the first error, without throwing, so the video may not be playable
            // when the task ends.
            while (!mediaPlayer.Control.CanPlay() && mediaPlayer.Control.GetLastError() == ErrorCode.None)
            {
                await UniTask.Yield();
            }
        }

        private void OnMediaEvents(MediaPlayer player, MediaPlayerEvent.EventType eventType, ErrorCode errorCode)
        {
            if (eventType == MediaPlayerEvent.EventType.MetaDataReady)
            {
                Vector2 videoDimension = new Vector2(mediaPlayer.Info.GetVideoWidth(), mediaPlayer.Info.GetVideoHeight());
                // Width over height, kept within 0.001 to 1000; 1920x1080 gives about 1.78.
                float aspectRatio = Mathf.Clamp(videoDimension.x / videoDimension.y, 0.001f, 1000);

                aspectRatioFitter.aspectRatio = aspectRatio;
                bgAspectRatioFitter.aspectRatio = aspectRatio;
            }
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            DateTime timeAtClick = DateTime.Now;
            
            // A double tap is timed from the last single tap, which is not updated here, so every
            // tap within 0.5 seconds of it counts as double.
            if ((timeAtClick - _timeAtLastClick).TotalSeconds < 0.5)
            {
                OnClick?.Invoke(_asset);
                
                //on double click we pause the video
                if (mediaPlayer.Control.IsPlaying())
                {
                    PauseVideo();
                }
            }
            else
            {
                _timeAtLastClick = timeAtClick;
                
                if (mediaPlayer.Control.IsPlaying())
                {
                    PauseVideo();
                }
                else
                {
                    PlayVideo();
                }
            }
        }

        public void PlayVideo()
        {
            mediaPlayer.Control.Play();
            AnimateButton(playButton, 0.5f);
        }

        public void PauseVideo()
        {
            mediaPlayer.Control.Pause();
            AnimateButton(pauseButton, 0.5f);
        }

        private void AnimateButton(CanvasGroup buttonCanvasGroup, float duration)
        {
            Transform t = buttonCanvasGroup.transform;
            // Killing tweens on both targets stops an earlier pulse, including its delayed
            // fade-out, before restarting from zero scale.
            buttonCanvasGroup.DOKill(false);
            t.DOKill(false);
                    
            t.localScale = Vector3.zero;

            buttonCanvasGroup.transform.DOScale(new Vector3(2, 2, 1), duration);
            // With the 0.5 second duration the icon fades in over 0.125 s, holds for 0.25 s, then
            // fades out over 0.125 s, ending with the 2x scale tween.
            buttonCanvasGroup.DOFade(1, duration * 0.25f).OnComplete(() =>
            {
                buttonCanvasGroup.DOFade(0, duration * 0.25f).SetDelay(duration * 0.5f);
            });
        }
    }
}
