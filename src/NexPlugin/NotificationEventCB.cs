/*
 * Callback type that receives one NotificationEvent and returns nothing.
 */
namespace NexPlugin
{
	public delegate void NotificationEventCB(NotificationEvent notificationEvent);
}
