// Stand-in for RenderHeads AVPro Video (RenderHeads.Media.AVProVideo): no video is decoded. A MediaPlayer keeps its path, play state and volume;
// in the frame after OpenMedia (its Update) it raises MetaDataReady and ReadyToPlay (or Error/LoadFailed for a missing file), then Started and
// FirstFrameReady when it plays. The video size is the file's own, read from its header (the first QuickTime track header with a size) with
// MetadataExtractor; a file with none raises Error/DecodeFailed, and a URL is not read (size 0 x 0).
using System.IO;
using System.Linq;
using MetadataExtractor;
using MetadataExtractor.Formats.QuickTime;
using UnityEngine;
using UnityEngine.Events;

namespace RenderHeads.Media.AVProVideo
{
    public enum MediaPathType { AbsolutePathOrURL }

    public enum ErrorCode { None, LoadFailed, DecodeFailed }

    public class MediaPath
    {
        public MediaPathType PathType { get; }
        public string Path { get; }
        public MediaPath(string path, MediaPathType pathType) { Path = path; PathType = pathType; }
    }

    public class MediaPlayerEvent : UnityEvent<MediaPlayer, MediaPlayerEvent.EventType, ErrorCode>
    {
        public enum EventType { MetaDataReady, ReadyToPlay, Started, FirstFrameReady, FinishedPlaying, Closing, Error }
    }

    public interface IMediaControl
    {
        bool CanPlay();
        bool IsPlaying();
        bool IsSeeking();
        void Play();
        void Pause();
        void SetVolume(float volume);
        float GetVolume();
        ErrorCode GetLastError();
    }

    public interface IMediaInfo
    {
        int GetVideoWidth();
        int GetVideoHeight();
    }

    public class BaseMediaPlayer : IMediaControl, IMediaInfo
    {
        internal readonly MediaPlayer Owner;
        internal readonly MediaPlayerEvent Events = new();
        internal MediaPath Path;
        bool _opening, _autoPlay, _ready, _playing, _started;
        int _width, _height;
        float _volume = 1f;
        ErrorCode _error;

        internal BaseMediaPlayer(MediaPlayer owner) => Owner = owner;

        internal void Open(MediaPath path, bool autoPlay)
        {
            Path = path; _opening = true; _autoPlay = autoPlay;
            _ready = _playing = _started = false;
            _width = _height = 0;
            _error = ErrorCode.None;
        }

        public bool CanPlay() => _ready;
        public bool IsPlaying() => _playing;
        /// <summary>
        /// IsSeeking always gives false in this stub, which has no seeking; AVPro reports true
        /// while a seek is under way.
        /// </summary>
        public bool IsSeeking() => false;
        public void Play() { if (_ready) _playing = true; else _autoPlay = true; }
        public void Pause() { _playing = false; _autoPlay = false; }
        public void SetVolume(float volume) => _volume = Mathf.Clamp01(volume);
        public float GetVolume() => _volume;
        public ErrorCode GetLastError() => _error;
        public int GetVideoWidth() => _ready ? _width : 0;
        public int GetVideoHeight() => _ready ? _height : 0;

        internal void Update()
        {
            if (_opening)
            {
                _opening = false;
                var local = !Path.Path.Contains("://");
                if (local && !File.Exists(Path.Path)) { Raise(MediaPlayerEvent.EventType.Error, ErrorCode.LoadFailed); return; }
                if (local && !ReadSize(Path.Path)) { Raise(MediaPlayerEvent.EventType.Error, ErrorCode.DecodeFailed); return; }
                _ready = true;
                Raise(MediaPlayerEvent.EventType.MetaDataReady);
                Raise(MediaPlayerEvent.EventType.ReadyToPlay);
                if (_autoPlay) _playing = true;
            }
            if (_playing && !_started)
            {
                _started = true;
                Raise(MediaPlayerEvent.EventType.Started);
                Raise(MediaPlayerEvent.EventType.FirstFrameReady);
            }
        }

        bool ReadSize(string path)
        {
            try
            {
                var track = ImageMetadataReader.ReadMetadata(path).OfType<QuickTimeTrackHeaderDirectory>()
                    .FirstOrDefault(d => d.TryGetInt32(QuickTimeTrackHeaderDirectory.TagWidth, out var width) && width > 0);
                if (track == null) return false;
                _width = track.GetInt32(QuickTimeTrackHeaderDirectory.TagWidth);
                _height = track.GetInt32(QuickTimeTrackHeaderDirectory.TagHeight);
                return true;
            }
            catch (ImageProcessingException) { return false; }
        }

        void Raise(MediaPlayerEvent.EventType type, ErrorCode error = ErrorCode.None)
        {
            if (type == MediaPlayerEvent.EventType.Error) _error = error;
            Events.Invoke(Owner, type, error);
        }
    }

    public class MediaPlayer : MonoBehaviour
    {
        BaseMediaPlayer _player;
        // Made per instance (a clone's copied reference belongs to its original).
        BaseMediaPlayer Player => _player != null && ReferenceEquals(_player.Owner, this) ? _player : _player = new BaseMediaPlayer(this);

        public IMediaControl Control => Player;
        public IMediaInfo Info => Player;
        public MediaPlayerEvent Events => Player.Events;
        public MediaPath MediaPath => Player.Path;

        public bool OpenMedia(MediaPathType pathType, string path, bool autoPlay = true)
        {
            if (string.IsNullOrEmpty(path)) return false;
            Player.Open(new MediaPath(path, pathType), autoPlay);
            return true;
        }

        void Update() => Player.Update();
    }
}
