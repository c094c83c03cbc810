/*
 * The device registration answer of the SDK collector (POST /devices): the device id (tpdid), whether the device
 * is a test device, a message or an error. duration is filled in by the SDK: seconds the registration took.
 */
namespace DravaRio
{
	public class RegistrationResponse
	{
		public string tpdid;
		public bool test_device;
		public string message;
		public string error;
		public float duration;
	}
}
