// Stand-in for Twitch's chat server (can't be had here): to be written.
namespace TwitchChatStandIn
{
	static class Program
	{
		static void Main(string[] args)
		{
		}
	}
}
