// Stand-in for HelpViewer.exe, the help viewer host program, which can't be had here. It shows no
// help: it records each start as one line of its arguments, each in brackets, appended to
// HelpViewer.log in the current folder, and prints the same line.
namespace HelpViewer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			string line = string.Join(" ", System.Array.ConvertAll(args, a => "[" + a + "]"));
			System.IO.File.AppendAllText("HelpViewer.log", line + System.Environment.NewLine);
			System.Console.WriteLine(line);
		}
	}
}
