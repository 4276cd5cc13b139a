// Stand-in for the Android notifications plugin (Velnotia.Notifications): there is no device here, so
// a scheduled notification is kept with the time it falls due and reported on the console. cancelAll
// drops those still pending, clearAll those already due (the ones a phone would be showing).
using System;
using System.Collections.Generic;

namespace Velnotia.Notifications
{
	public static class AndroidNotifications
	{
		public static readonly List<NotificationInstance> Scheduled = new List<NotificationInstance>();

		public static void scheduleNotification(NotificationInstance notification)
		{
			notification.Due = DateTime.UtcNow + notification.Delay;
			Scheduled.Add(notification);
			Console.Write("notification scheduled: ");
			notification.Print();
		}

		public static void cancelAll()
		{
			Scheduled.RemoveAll(notification => notification.Due > DateTime.UtcNow);
		}

		public static void clearAll()
		{
			Scheduled.RemoveAll(notification => notification.Due <= DateTime.UtcNow);
		}
	}

	[Serializable]
	public class NotificationInstance
	{
		public int Id;
		public string Title;
		public string Text;
		public string SmallIcon;
		public bool AutoCancel;
		public TimeSpan Delay;
		public string Ticker;
		public int Defaults;
		internal DateTime Due;

		public void Print()
		{
			Console.WriteLine("#{0} \"{1}\": {2} (in {3:hh\\:mm\\:ss}; ticker {4}; icon {5}; auto cancel {6}; defaults {7})", Id, Title, Text, Delay, Ticker, SmallIcon, AutoCancel, Defaults);
		}
	}

	public class NotificationBuilder
	{
		readonly NotificationInstance notification;

		public NotificationBuilder(int id, string title, string text)
		{
			notification = new NotificationInstance { Id = id, Title = title, Text = text };
		}

		public void setSmallIcon(string smallIcon)
		{
			notification.SmallIcon = smallIcon;
		}

		public void setAutoCancel(bool autoCancel)
		{
			notification.AutoCancel = autoCancel;
		}

		public void setDelay(TimeSpan delay)
		{
			notification.Delay = delay;
		}

		public void setTicker(string ticker)
		{
			notification.Ticker = ticker;
		}

		public void setDefaults(int defaults)
		{
			notification.Defaults = defaults;
		}

		public NotificationInstance build()
		{
			return notification;
		}
	}
}
