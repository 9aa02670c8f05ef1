// Stand-in for Android.App.Notification / Notification.Builder / NotificationManager (Mono.Android): a posted
// notification becomes a line in DeviceLog ("Notification <id>: <title> — <text>"); cancelling removes it.
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;

namespace Android.App
{
    /// <summary>
    /// Builder gathers title, text and the ongoing flag into a Notification; NotificationManager
    /// keeps posted ones by id, so a later Notify with that id replaces the earlier one.
    /// </summary>
    public class Notification
    {
        internal Notification(string title, string text, bool ongoing)
        {
            Title = title;
            Text = text;
            Ongoing = ongoing;
        }

        public string Title { get; }
        public string Text { get; }
        public bool Ongoing { get; }

        public class Builder
        {
            private string _title;
            private string _text;
            private bool _ongoing;

            public Builder(Context context)
            {
            }

            public Builder(Context context, string channelId)
            {
            }

            public Builder SetContentTitle(string title)
            {
                _title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                _text = text;
                return this;
            }

            public Builder SetSmallIcon(int icon) => this;

            public Builder SetOngoing(bool ongoing)
            {
                _ongoing = ongoing;
                return this;
            }

            /// <summary>
            /// Ignored in this stub; on Android, auto-cancel removes the notification when the user
            /// taps it.
            /// </summary>
            public Builder SetAutoCancel(bool autoCancel) => this;

            public Notification Build() => new Notification(_title, _text, _ongoing);
        }
    }

    /// <summary>Got from <c>context.GetSystemService(Context.NotificationService)</c>.</summary>
    public class NotificationManager
    {
        private readonly object _gate = new object();
        private readonly Dictionary<int, Notification> _active = new Dictionary<int, Notification>();

        internal NotificationManager()
        {
        }

        public void Notify(int id, Notification notification)
        {
            lock (_gate)
            {
                _active[id] = notification;
            }
            var line = $"Notification {id}: {notification.Title}";
            if (!string.IsNullOrEmpty(notification.Text))
            {
                line += " — " + notification.Text;
            }
            DeviceLog.Add(line);
        }

        public void Cancel(int id)
        {
            lock (_gate)
            {
                _active.Remove(id);
            }
        }

        public void CancelAll()
        {
            lock (_gate)
            {
                _active.Clear();
            }
        }

        /// <summary>The notifications in the shade now, by id.</summary>
        public KeyValuePair<int, Notification>[] GetActiveNotifications()
        {
            lock (_gate)
            {
                return _active.OrderBy(p => p.Key).ToArray();
            }
        }
    }
}
