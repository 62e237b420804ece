/*
 * Keeps the first instance as a static singleton and raises the static OnNotification event one
 * real-time second after each LaunchNotification call; overlapping calls each run their own delay.
 */
using UnityEngine;

public class NotificationManager : MonoBehaviour
{
	public static NotificationManager instance;

	public static event NotifcationEvent OnNotification;
	public delegate void NotifcationEvent(NotificationData notificationData);

	private WaitForSecondsRealtime waitNotification;

	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
			this.waitNotification = new WaitForSecondsRealtime(1);
		}
	}

	public void LaunchNotification(NotificationData notificationData)
	{
		this.StartCoroutine(this.LaunchNotificationCoroutine(notificationData));
	}

	private System.Collections.IEnumerator LaunchNotificationCoroutine(NotificationData notificationData)
	{
		yield return this.waitNotification;

		// Nothing is sent when no handler is subscribed.
		if (OnNotification != null)
		{
			OnNotification(notificationData);
		}
	}
}
