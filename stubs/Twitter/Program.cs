// Stand-in for Twitter's sign-in and posting service (a sign-in service that can't be had here): to be written.
namespace TwitterStandIn
{
	static class Program
	{
		static void Main(string[] args)
		{
		}
	}
}
