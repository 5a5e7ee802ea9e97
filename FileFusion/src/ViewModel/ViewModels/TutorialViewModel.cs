/*
 * View model for a tutorial page that drives a VLC-based WPF player. The view hands its player
 * over through InitMediaPlayerCommand. Only the first non-null player is kept. Its events are
 * wired to handlers that mirror position, play time, playing state and mute into bindable
 * properties. A language-specific video is loaded when online; otherwise the player is hidden and
 * a no-internet notice is shown. IsPositionUpdateBlocked lets the view suspend position syncing,
 * and releasing it seeks to the last MediaPosition. The MediaPosition and IsPositionUpdateBlocked
 * setters dereference _mediaPlayer, so they need InitMediaPlayerCommand to have run first.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using AbCommons.Commands;
using AbCommons.Helper;
using AbCommons.ViewModels;
using AbDefault;
using AbLanguage.Interface;
using AbLog.Commons.Interfaces;
using FileFusion.Model;
using Meta.Vlc;
using Meta.Vlc.Interop.Media;
using Meta.Vlc.Wpf;

namespace FileFusion.ViewModel.ViewModels
{
    public class TutorialViewModel : BaseViewModel
    {
        /// <summary>
        /// Initial and restored player size. IsPlayerMaximized switches between this pair and the
        /// maximum pair.
        /// </summary>
        private const double _playerMinWidth = 640 /* 1280 * 0.5 */;
        private const double _playerMinHeight = 360 /* 720 * 0.5 */;

        /// <summary>
        /// Maximized size. IsPlayerMaximized reads true once PlayerHeight reaches 576.
        /// </summary>
        private const double _playerMaxWidth = 1024 /* just a value */;
        private const double _playerMaxHeight = 576 /* just a value */;

        /// <summary>
        /// Hidden until HandleNoInternetConnection makes the offline notice visible.
        /// </summary>
        private Visibility _noInternetVisibility = Visibility.Collapsed;

        private readonly AppSettings _appSettings;
        private readonly ILanguage _language;
        private readonly IAbLog _log;

        private VlcPlayer _mediaPlayer;
        /// <summary>
        /// Volume saved at the moment of muting, so that unmuting can restore it.
        /// </summary>
        private int _cachedVolume;
        private string _muteStatus;
        /// <summary>
        /// Defaults to Visibility.Visible, the enum's zero value, so the player shows unless the
        /// machine is offline.
        /// </summary>
        private Visibility _playerVisibility;

        private double _playerWidth = _playerMinWidth;
        private double _playerHeight = _playerMinHeight;
        private float _mediaPosition;
        private TimeSpan _currentRuntimeSpan;
        private bool _isCurrentlyPlaying;
        /// <summary>
        /// While true, position and time events from the player are ignored, and writes to
        /// MediaPosition are stored without seeking.
        /// </summary>
        private bool _isPositionUpdateBlocked;
        private bool _isLibraryLoading;

        public Visibility NoInternetVisibility
        {
            get => _noInternetVisibility;
            private set { SetProperty(ref _noInternetVisibility, value); }
        }

        public Visibility PlayerVisibility
        {
            get => _playerVisibility;
            private set { SetProperty(ref _playerVisibility, value); }
        }

        /// <summary>
        /// Writes from the view seek the player at once unless blocked. A blocked write is only
        /// stored and is applied when the block is released.
        /// </summary>
        public float MediaPosition
        {
            get => _mediaPosition;
            set
            {
                if (!IsPositionUpdateBlocked)
                {
                    _mediaPlayer.Position = value;
                }

                SetProperty(ref _mediaPosition, value);
            }
        }

        // ReSharper disable once MemberCanBePrivate.Global Used by view
        public TimeSpan CurrentRuntimeSpan
        {
            get => _currentRuntimeSpan;
            set { SetProperty(ref _currentRuntimeSpan, value); }
        }

        public bool IsCurrentlyPlaying
        {
            get => _isCurrentlyPlaying;
            set { SetProperty(ref _isCurrentlyPlaying, value); }
        }

        /// <summary>
        /// Clearing the block pushes the stored MediaPosition into the player. A whole drag
        /// therefore ends in a single seek.
        /// </summary>
        public bool IsPositionUpdateBlocked
        {
            get => _isPositionUpdateBlocked;
            set
            {
                SetProperty(ref _isPositionUpdateBlocked, value);
                if (!value)
                {
                    _mediaPlayer.Position = MediaPosition;
                }
            }
        }

        public double PlayerWidth
        {
            get => _playerWidth;
            private set { SetProperty(ref _playerWidth, value); }
        }

        /// <summary>
        /// Raises a change for IsPlayerMaximized as well, because that value is derived from height
        /// alone. This happens only when the height actually changed.
        /// </summary>
        public double PlayerHeight
        {
            get => _playerHeight;
            private set
            {
                if (SetProperty(ref _playerHeight, value))
                {
                    InvokePropertyChanged(nameof(IsPlayerMaximized));
                }
            }
        }

        /// <summary>
        /// Setting true gives 1024x576 and false gives 640x360. Reading compares height only.
        /// </summary>
        public bool IsPlayerMaximized
        {
            get => PlayerHeight >= _playerMaxHeight;
            set
            {
                PlayerWidth = value ? _playerMaxWidth : _playerMinWidth;
                PlayerHeight = value ? _playerMaxHeight : _playerMinHeight;
            }
        }

        public ICommand InitMediaPlayerCommand { get; }
        public ICommand PauseCommand { get; }
        public ICommand StopCommand { get; }

        public TutorialViewModel(AppSettings appSettings, ILanguage language, IAbLog log)
        {
            _appSettings = appSettings;
            _language = language;
            _log = log;

            IsCurrentlyPlaying = false;
            CurrentRuntimeSpan = new TimeSpan(0);

            // The view passes its VlcPlayer instance as the command parameter.
            InitMediaPlayerCommand = new RelayCommandGeneric<VlcPlayer>(InitMediaPlayer);

            // Enabled once a player exists and it can either pause or play.
            PauseCommand = new RelayCommand(PauseMedia,
                                            param => _mediaPlayer != null &&
                                                     (_mediaPlayer.VlcMediaPlayer.CanPause
                                                      || _mediaPlayer.VlcMediaPlayer.CanPlay));

            StopCommand = new RelayCommand(StopMedia);
        }
        /// <summary>
        /// Returns early for a null player or any second call, so the event handlers are attached
        /// only once.
        /// </summary>
        private void InitMediaPlayer(VlcPlayer vlcPlayer)
        {
            if (vlcPlayer == null || _mediaPlayer != null)
            {
                return;
            }

            _log?.Info("Initialize Mediaplayer");

            _mediaPlayer = vlcPlayer;

            // Must come after the assignment, because clearing the block writes the player's
            // position.
            IsPositionUpdateBlocked = false;

            _mediaPlayer.StateChanged += PlayerStateChanged;
            _mediaPlayer.IsMuteChanged += SoundMutedChangedWithCachedVolume;
            _mediaPlayer.PositionChanged += MediaPositionChanged;
            _mediaPlayer.VolumeChanged += VolumeChanged;
            _mediaPlayer.TimeChanged += PlayTimeChanged;
            _mediaPlayer.Loaded += PlayerLoaded;
            _mediaPlayer.VlcMediaPlayer.MediaChanged += MediaChangedInPlayer;
            _mediaPlayer.MouseDoubleClick += OnPlayerDoubleClick;

            // Takes the language from AbstractApplication.Language, whereas the double-click
            // handler uses the injected _language.
            var videoUrl = AbstractApplication.Language.IsGermanSelected
                               ? "https://mediadata.example/filefusion/intro-de.mp4"
                               : "https://mediadata.example/filefusion/intro-en.mp4";

            // Connectivity is checked once here. When offline, nothing is loaded and there is no
            // later retry.
            if (InternetHelper.IsOnline)
            {
                _mediaPlayer.LoadMedia(videoUrl);
            }
            else
            {
                HandleNoInternetConnection();
            }

            // The flag is cleared and saved on every showing, even when offline: the opener
            // (MainViewModel.OpenTutorial) already clears it in memory. It stays false in memory
            // even if saving fails. Only an ArgumentException from Save is caught.
            _appSettings.ShowTutorial = false;
            try
            {
                _appSettings.Save();
            }
            catch (ArgumentException ex)
            {
                _log?.Error("Error saving settings.", ex);
            }
        }

        /// <summary>
        /// PauseMedia toggles, so a double click on a paused video resumes it before the external
        /// link opens in the selected language.
        /// </summary>
        private void OnPlayerDoubleClick(object sender, MouseButtonEventArgs e)
        {
            PauseMedia(null);

            if (_language.IsGermanSelected)
            {
                InternetHelper.OpenUrl("https://youtu.be/QAm-oe8NP_o");
            }
            else
            {
                InternetHelper.OpenUrl("https://youtu.be/7MRHzMWIqi8");
            }

        }

        /// <summary>
        /// Starts playback once the control has loaded, giving autoplay of the media loaded in
        /// InitMediaPlayer.
        /// </summary>
        private void PlayerLoaded(object sender, RoutedEventArgs e)
        {
            _mediaPlayer.Play();
        }

        private void HandleNoInternetConnection()
        {
            NoInternetVisibility = Visibility.Visible;
            PlayerVisibility = Visibility.Collapsed;
        }

        private void MediaChangedInPlayer(object sender, MediaPlayerMediaChangedEventArgs e)
        {
            if (e.NewMedia != null)
                _log?.Info(string.Format("{0} is available", e.NewMedia));
            else
                _log?.Warn(string.Format("{0} is not available", e.NewMedia));
        }

        /// <summary>
        /// The displayed time stays frozen while position updates are blocked.
        /// </summary>
        private void PlayTimeChanged(object sender, EventArgs e)
        {
            if (!IsPositionUpdateBlocked)
            {
                CurrentRuntimeSpan = _mediaPlayer.Time;
            }
        }

        /// <summary>
        /// Raising the volume while muted unmutes. The handlers are swapped around the unmute
        /// because the caching handler would restore _cachedVolume over the new level. Example:
        /// muted with a cache of 80, the user drags to 30, and the unmute keeps 30. Muting itself
        /// sets the volume to 0, which fails the Volume &gt; 0 test, so this handler does not loop.
        /// </summary>
        private void VolumeChanged(object sender, EventArgs e)
        {
            if (_mediaPlayer.IsMute && _mediaPlayer.Volume > 0)
            {
                _mediaPlayer.IsMuteChanged -= SoundMutedChangedWithCachedVolume;
                _mediaPlayer.IsMuteChanged += SoundMutedChanged;

                _mediaPlayer.IsMute = false;

                _mediaPlayer.IsMuteChanged -= SoundMutedChanged;
                _mediaPlayer.IsMuteChanged += SoundMutedChangedWithCachedVolume;
            }
        }

        private void MediaPositionChanged(object sender, EventArgs e)
        {
            if (!IsPositionUpdateBlocked)
            {
                // The backing field is set, so the player's own position is not written back as a seek.
                SetProperty(ref _mediaPosition, _mediaPlayer.Position, nameof(MediaPosition));
            }
        }

        /// <summary>
        /// Example: at volume 70, muting caches 70 and sets 0, and unmuting sets 70 again.
        /// </summary>
        private void SoundMutedChangedWithCachedVolume(object sender, EventArgs e)
        {
            if (_mediaPlayer.IsMute)
            {
                _cachedVolume = _mediaPlayer.Volume;
                _mediaPlayer.Volume = 0;
            }
            else
            {
                _mediaPlayer.Volume = _cachedVolume;
            }
        }

        /// <summary>
        /// Temporary handler used only inside VolumeChanged. It does nothing on unmute, so the
        /// volume the user just chose is kept.
        /// </summary>
        private void SoundMutedChanged(object sender, EventArgs e)
        {
            if (_mediaPlayer.IsMute == true)
            {
                _mediaPlayer.Volume = 0;
            }
        }

        /// <summary>
        /// Maps player states onto IsCurrentlyPlaying. States without a branch change nothing.
        /// </summary>
        private void PlayerStateChanged(object sender, ObjectEventArgs<MediaState> e)
        {
            switch (e.Value)
            {
                case MediaState.Playing:
                    IsCurrentlyPlaying = true;
                    // Allows mouse input on the player, including the double click, once playback
                    // is running.
                    _mediaPlayer.IsHitTestVisible = true;
                    break;
                case MediaState.NothingSpecial:
                    break;
                case MediaState.Opening:
                    break;
                case MediaState.Buffering:
                    break;
                case MediaState.Paused:
                    IsCurrentlyPlaying = false;
                    break;
                case MediaState.Stopped:
                    IsCurrentlyPlaying = false;
                    // Goes through the MediaPosition setter, so unless blocked it also seeks the
                    // player back to the start.
                    MediaPosition = 0f;
                    break;
                case MediaState.Ended:
                    IsCurrentlyPlaying = false;
                    _mediaPlayer.VlcMediaPlayer.Stop(); // Invoke the Stop-Operation according to https://code.videolan.org/videolan/LibVLCSharp/-/issues/160
                    break;
                case MediaState.Error:
                    break;
            }
        }

        /// <summary>
        /// From Stopped or Ended, playback starts again. Any other state is toggled with
        /// PauseOrResume. There is no null check here; the command's CanExecute requires a player.
        /// </summary>
        private void PauseMedia(object param)
        {
            if (_mediaPlayer.VlcMediaPlayer.State == MediaState.Stopped || _mediaPlayer.VlcMediaPlayer.State == MediaState.Ended)
            {
                _log?.Info("[CMD] Unpausing media playback...");
                _mediaPlayer.VlcMediaPlayer.Play();
            }
            else
            {
                _log?.Info("[CMD] Pausing media playback...");
                _mediaPlayer.VlcMediaPlayer.PauseOrResume();
            }
        }

        /// <summary>
        /// Acts only in Playing or Paused. It stops both the underlying media player and the
        /// control. An SEHException from native code is logged and not rethrown.
        /// </summary>
        private void StopMedia(object obj)
        {
            if (_mediaPlayer != null)
            {
                if (_mediaPlayer.VlcMediaPlayer.State == MediaState.Playing || _mediaPlayer.VlcMediaPlayer.State == MediaState.Paused)
                {
                    try
                    {
                        _log?.Info("[CMD] Stopping media playback...");
                        _mediaPlayer.VlcMediaPlayer.Stop();
                        _mediaPlayer.Stop();
                    }
                    catch (SEHException ex)
                    {
                        _log?.Error(ex);
                    }
                }
            }
        }
    }
}
