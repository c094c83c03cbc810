/*
 * The native alert description sent as JSON to UnitySupport.showAlert: texts of the dialog and its two buttons,
 * and the object and method the Java side answers with UnitySendMessage ("positive" or "negative").
 */
namespace NativeJSON
{
	public class DialogConfig
	{
		public string title;
		public string message;
		public string positiveButton;
		public string negativeButton;
		public string callbackObject;
		public string callbackMethod;
	}
}
