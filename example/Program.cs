// Example caller: Example.exe <help file> <cshid> shows the topic; Example.exe <help file> <cshid> <text>
// searches from that topic, or without one when the cshid is empty.
namespace Example
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			TorbeTra.HelpViewerClient.HelpViewerClient client = new TorbeTra.HelpViewerClient.HelpViewerClient();
			if (client.TryLoad(args[0]) == false)
			{
				System.Console.WriteLine("Cannot load the help file or find the help viewer: " + args[0]);
				return 1;
			}
			if (args.Length < 3) { client.ShowTopic(args[1]); }
			else if (args[1] == "") { client.Search(args[2]); }
			else { client.Search(args[2], args[1]); }
			return 0;
		}
	}
}
