/*
 * Callback taking an Event parameter named caller and returning nothing.
 */
namespace lemon
{
	public delegate void EventDelegate(Event caller);
}
