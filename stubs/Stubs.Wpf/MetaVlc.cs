// Stand-in for the Meta.Vlc and Meta.Vlc.Wpf packages (not served by the registry), a VLC video
// player control. This one plays through WPF's own MediaElement and reports the same state,
// position, time, volume and mute changes.
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Threading;
using MediaState = Meta.Vlc.Interop.Media.MediaState;

namespace Meta.Vlc.Interop.Media
{
    public enum MediaState
    {
        NothingSpecial,
        Opening,
        Buffering,
        Playing,
        Paused,
        Stopped,
        Ended,
        Error,
    }
}

namespace Meta.Vlc
{
    public class ObjectEventArgs<T> : EventArgs
    {
        public ObjectEventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }

    public class MediaPlayerMediaChangedEventArgs : EventArgs
    {
        public MediaPlayerMediaChangedEventArgs(Uri newMedia)
        {
            NewMedia = newMedia;
        }

        public Uri NewMedia { get; }
    }

    /// <summary>
    /// The playback state of one player's media element.
    /// </summary>
    public class VlcMediaPlayer
    {
        private readonly MediaElement _element;
        private readonly Action<MediaState> _stateChanged;

        internal VlcMediaPlayer(MediaElement element, Action<MediaState> stateChanged)
        {
            _element = element;
            _stateChanged = stateChanged;
            _element.MediaEnded += (_, _) => State = MediaState.Ended;
            _element.MediaFailed += (_, _) => State = MediaState.Error;
        }

        public event EventHandler<MediaPlayerMediaChangedEventArgs> MediaChanged;

        private MediaState _state;

        public MediaState State
        {
            get => _state;
            private set
            {
                if (_state != value)
                {
                    _state = value;
                    _stateChanged(value);
                }
            }
        }

        public bool CanPlay => _element.Source != null;

        public bool CanPause => State == MediaState.Playing && _element.CanPause;

        internal void Load(Uri media)
        {
            _element.Source = media;
            State = MediaState.Opening;
            MediaChanged?.Invoke(this, new MediaPlayerMediaChangedEventArgs(media));
        }

        public void Play()
        {
            if (State == MediaState.Ended)
            {
                _element.Stop();
            }

            _element.Play();
            State = MediaState.Playing;
        }

        public void PauseOrResume()
        {
            if (State == MediaState.Playing)
            {
                _element.Pause();
                State = MediaState.Paused;
            }
            else
            {
                Play();
            }
        }

        public void Stop()
        {
            _element.Stop();
            State = MediaState.Stopped;
        }
    }
}

namespace Meta.Vlc.Wpf
{
    /// <summary>
    /// Volume and IsMute also raise PropertyChanged, so controls bound to them follow the changes.
    /// </summary>
    public class VlcPlayer : ContentControl, INotifyPropertyChanged
    {
        private readonly MediaElement _element = new MediaElement
        {
            LoadedBehavior = System.Windows.Controls.MediaState.Manual,
            UnloadedBehavior = System.Windows.Controls.MediaState.Manual,
        };

        private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(250) };

        public VlcPlayer()
        {
            Content = _element;
            VlcMediaPlayer = new VlcMediaPlayer(_element, OnStateChanged);
            _timer.Tick += (_, _) =>
            {
                PositionChanged?.Invoke(this, EventArgs.Empty);
                TimeChanged?.Invoke(this, EventArgs.Empty);
            };
        }

        public event EventHandler<ObjectEventArgs<MediaState>> StateChanged;
        public event EventHandler PositionChanged;
        public event EventHandler TimeChanged;
        public event EventHandler VolumeChanged;
        public event EventHandler IsMuteChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        public VlcMediaPlayer VlcMediaPlayer { get; }

        /// <summary>
        /// Playback position as a fraction of the length, from 0 to 1.
        /// </summary>
        public float Position
        {
            get => _element.NaturalDuration.HasTimeSpan && _element.NaturalDuration.TimeSpan > TimeSpan.Zero
                ? (float)(_element.Position / _element.NaturalDuration.TimeSpan)
                : 0f;
            set
            {
                if (_element.NaturalDuration.HasTimeSpan)
                {
                    _element.Position = _element.NaturalDuration.TimeSpan * value;
                }
            }
        }

        public TimeSpan Time => _element.Position;

        /// <summary>
        /// From 0 to 100.
        /// </summary>
        public int Volume
        {
            get => (int)Math.Round(_element.Volume * 100);
            set
            {
                if (Volume != value)
                {
                    _element.Volume = value / 100.0;
                    VolumeChanged?.Invoke(this, EventArgs.Empty);
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Volume)));
                }
            }
        }

        public bool IsMute
        {
            get => _element.IsMuted;
            set
            {
                if (_element.IsMuted != value)
                {
                    _element.IsMuted = value;
                    IsMuteChanged?.Invoke(this, EventArgs.Empty);
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsMute)));
                }
            }
        }

        public void LoadMedia(string uri) => VlcMediaPlayer.Load(new Uri(uri));

        public void Play() => VlcMediaPlayer.Play();

        public void Stop() => VlcMediaPlayer.Stop();

        private void OnStateChanged(MediaState state)
        {
            if (state == MediaState.Playing)
            {
                _timer.Start();
            }
            else
            {
                _timer.Stop();
            }

            StateChanged?.Invoke(this, new ObjectEventArgs<MediaState>(state));
        }
    }
}
