// Kinds of local notification. LocalNotifications keeps at most one pending notification per type
// (scheduling again replaces it), so each value is the type string stored with the notification.
public static class NotificationType
{
	public const string ENERGY_RECHARGE = "ENERGY_RECHARGE";
	public const string DAILY_BONUS = "DAILY_BONUS";
	public const string UPGRADE_COMPLETE = "UPGRADE_COMPLETE";
	public const string FOAL_TRAINING = "FOAL_TRAINING";
}
