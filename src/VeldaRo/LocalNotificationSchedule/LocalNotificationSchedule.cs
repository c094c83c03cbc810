// Namespace of the company notification-schedule library. ResourceManager imports it but
// uses none of its types (NotificationType is global, as files without this import use it too).
namespace VeldaRo.LocalNotificationSchedule
{
}
