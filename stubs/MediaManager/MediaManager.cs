// Stand-in for the Plugin.MediaManager package: a player that keeps its queue, state and position and raises its events,
// reads title, artist and duration from the file's tags (TagLibSharp), prints what it plays through the Forms host and plays nothing aloud.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using MediaManager.Library;
using MediaManager.Media;
using MediaManager.Notifications;
using MediaManager.Playback;
using MediaManager.Player;
using MediaManager.Queue;

namespace MediaManager.Player
{
    public enum MediaPlayerState
    {
        Stopped,
        Loading,
        Buffering,
        Playing,
        Paused,
        Failed
    }
}

namespace MediaManager.Playback
{
    public class StateChangedEventArgs : EventArgs
    {
        public StateChangedEventArgs(MediaPlayerState state)
        {
            State = state;
        }

        public MediaPlayerState State { get; }
    }

    public class PositionChangedEventArgs : EventArgs
    {
        public PositionChangedEventArgs(TimeSpan position)
        {
            Position = position;
        }

        public TimeSpan Position { get; }
    }
}

namespace MediaManager.Library
{
    public class MediaItem
    {
        internal MediaItem(FileInfo file)
        {
            MediaUri = new Uri(file.FullName).AbsoluteUri;
            DisplayTitle = Path.GetFileNameWithoutExtension(file.Name);
            Artist = "";
            try
            {
                using (TagLib.File tags = TagLib.File.Create(file.FullName))
                {
                    if (!string.IsNullOrEmpty(tags.Tag.Title))
                    {
                        DisplayTitle = tags.Tag.Title;
                    }
                    Artist = tags.Tag.FirstPerformer ?? "";
                    Duration = tags.Properties.Duration;
                }
            }
            catch (Exception)
            {
                // Not a media file the tag reader knows: no duration, the item plays until it is paused or replaced.
            }
        }

        internal MediaItem(string uri)
        {
            MediaUri = uri;
            DisplayTitle = uri;
            Artist = "";
        }

        internal string MediaUri { get; }
        public string DisplayTitle { get; }
        public string Artist { get; }
        public TimeSpan Duration { get; }
    }
}

namespace MediaManager.Media
{
    public class MediaItemEventArgs : EventArgs
    {
        public MediaItemEventArgs(MediaItem mediaItem)
        {
            MediaItem = mediaItem;
        }

        public MediaItem MediaItem { get; }
    }
}

namespace MediaManager.Queue
{
    public class MediaQueue
    {
        internal readonly List<MediaItem> Items = new List<MediaItem>();

        public MediaItem Current { get; internal set; }
    }
}

namespace MediaManager.Notifications
{
    public class NotificationManager
    {
        public bool ShowNavigationControls { get; set; } = true;
    }
}

namespace MediaManager
{
    public interface IMediaManager
    {
        event EventHandler<StateChangedEventArgs> StateChanged;
        event EventHandler<PositionChangedEventArgs> PositionChanged;
        event EventHandler<MediaItemEventArgs> MediaItemFinished;

        MediaPlayerState State { get; }
        MediaQueue Queue { get; }
        NotificationManager Notification { get; }

        Task<MediaItem> Play(FileInfo file);
        Task<MediaItem> Play(string uri);
        Task Play();
        Task Stop();
        Task Pause();
        Task SeekTo(TimeSpan position);
    }

    public static class CrossMediaManager
    {
        public static IMediaManager Current { get; } = new MediaManagerImplementation();
    }

    internal class MediaManagerImplementation : IMediaManager
    {
        private static readonly TimeSpan tick = TimeSpan.FromSeconds(1);
        private readonly object gate = new object();
        private readonly Timer timer;
        private TimeSpan position;
        private DateTime playingSince;

        public MediaManagerImplementation()
        {
            timer = new Timer(_ => Tick());
        }

        public event EventHandler<StateChangedEventArgs> StateChanged;
        public event EventHandler<PositionChangedEventArgs> PositionChanged;
        public event EventHandler<MediaItemEventArgs> MediaItemFinished;

        public MediaPlayerState State { get; private set; } = MediaPlayerState.Stopped;
        public MediaQueue Queue { get; } = new MediaQueue();
        public NotificationManager Notification { get; } = new NotificationManager();

        public Task<MediaItem> Play(FileInfo file)
        {
            MediaItem item = new MediaItem(file);
            lock (gate)
            {
                StopClock();
                Queue.Items.Clear();
                Queue.Items.Add(item);
                Queue.Current = item;
                position = TimeSpan.Zero;
            }
            Xamarin.Forms.TextHost.Print("play: " + item.MediaUri);
            SetState(MediaPlayerState.Loading);
            if (!file.Exists)
            {
                SetState(MediaPlayerState.Failed);
                return Task.FromResult(item);
            }
            StartClock();
            SetState(MediaPlayerState.Playing);
            return Task.FromResult(item);
        }

        public Task<MediaItem> Play(string uri)
        {
            MediaItem item = new MediaItem(uri);
            lock (gate)
            {
                StopClock();
                Queue.Items.Clear();
                Queue.Items.Add(item);
                Queue.Current = item;
                position = TimeSpan.Zero;
            }
            Xamarin.Forms.TextHost.Print("play: " + uri);
            StartClock();
            SetState(MediaPlayerState.Playing);
            return Task.FromResult(item);
        }

        public Task Stop()
        {
            if (State == MediaPlayerState.Stopped)
            {
                return Task.CompletedTask;
            }
            StopClock();
            Xamarin.Forms.TextHost.Print("stop: " + Queue.Current?.MediaUri);
            SetState(MediaPlayerState.Stopped);
            return Task.CompletedTask;
        }

        // Goes on with the current item (from the start when it had finished).
        public Task Play()
        {
            MediaItem item = Queue.Current;
            if (item == null || State == MediaPlayerState.Playing)
            {
                return Task.CompletedTask;
            }
            lock (gate)
            {
                if (item.Duration > TimeSpan.Zero && position >= item.Duration)
                {
                    position = TimeSpan.Zero;
                }
            }
            Xamarin.Forms.TextHost.Print("play: " + item.MediaUri);
            StartClock();
            SetState(MediaPlayerState.Playing);
            return Task.CompletedTask;
        }

        public Task Pause()
        {
            if (State != MediaPlayerState.Playing)
            {
                return Task.CompletedTask;
            }
            StopClock();
            Xamarin.Forms.TextHost.Print("pause: " + Queue.Current.MediaUri);
            SetState(MediaPlayerState.Paused);
            return Task.CompletedTask;
        }

        public Task SeekTo(TimeSpan to)
        {
            MediaItem item = Queue.Current;
            if (item == null)
            {
                return Task.CompletedTask;
            }
            lock (gate)
            {
                if (to < TimeSpan.Zero)
                {
                    to = TimeSpan.Zero;
                }
                if (item.Duration > TimeSpan.Zero && to > item.Duration)
                {
                    to = item.Duration;
                }
                position = to;
                playingSince = DateTime.UtcNow;
            }
            Xamarin.Forms.TextHost.Print("seek: " + item.MediaUri + " " + to.ToString("hh\\:mm\\:ss"));
            PositionChanged?.Invoke(this, new PositionChangedEventArgs(to));
            return Task.CompletedTask;
        }

        private void StartClock()
        {
            lock (gate)
            {
                playingSince = DateTime.UtcNow;
                timer.Change(tick, tick);
            }
        }

        // Keeps the position reached so far.
        private void StopClock()
        {
            lock (gate)
            {
                if (State == MediaPlayerState.Playing)
                {
                    position += DateTime.UtcNow - playingSince;
                }
                timer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        private void Tick()
        {
            MediaItem item;
            TimeSpan now;
            bool finished;
            lock (gate)
            {
                item = Queue.Current;
                if (State != MediaPlayerState.Playing || item == null)
                {
                    return;
                }
                now = position + (DateTime.UtcNow - playingSince);
                finished = item.Duration > TimeSpan.Zero && now >= item.Duration;
                if (finished)
                {
                    now = item.Duration;
                    position = now;
                    timer.Change(Timeout.Infinite, Timeout.Infinite);
                }
            }
            PositionChanged?.Invoke(this, new PositionChangedEventArgs(now));
            if (finished)
            {
                SetState(MediaPlayerState.Stopped);
                MediaItemFinished?.Invoke(this, new MediaItemEventArgs(item));
            }
        }

        private void SetState(MediaPlayerState state)
        {
            lock (gate)
            {
                State = state;
            }
            StateChanged?.Invoke(this, new StateChangedEventArgs(state));
        }
    }
}

namespace MediaManager.Video
{
    public enum VideoAspectMode
    {
        None,
        AspectFit,
        AspectFill,
        Fill
    }
}

namespace MediaManager.Forms
{
    public class VideoView : Xamarin.Forms.View
    {
        public MediaManager.Video.VideoAspectMode VideoAspect { get => Get(MediaManager.Video.VideoAspectMode.AspectFit); set => Set(value); }
    }
}
