// Stand-in for NexPlugin's NotificationEvent: the notification handed to a NotificationEventCB. The online
// service is not rebuilt, so no notification is ever raised and the type carries nothing.
namespace NexPlugin
{
	public class NotificationEvent
	{
	}
}
