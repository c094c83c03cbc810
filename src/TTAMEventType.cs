// Category of a custom analytics event; TTAnalyticsManager.TrackCustomEvent sends "<type>:<name>:<value>".
public enum TTAMEventType
{
	Info,
	Error,
	Race,
	IAP,
	FoalTraining
}
