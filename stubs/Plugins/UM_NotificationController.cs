// Stands in for Ultimate Mobile's local notifications: records them as "title|message|seconds", sends none.
using System.Collections.Generic;

public class UM_NotificationController : SA_Singleton<UM_NotificationController> {
	public List<string> scheduled = new List<string>();

	public void CancelAllLocalNotifications() {
		scheduled.Clear();
	}

	public void ScheduleLocalNotification(string title, string message, int seconds) {
		scheduled.Add(title + "|" + message + "|" + seconds);
	}
}
