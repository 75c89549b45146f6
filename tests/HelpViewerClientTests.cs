/*
 * Checks the help viewer client against a viewer program that logs its arguments, by pointing the
 * ProgramFiles variables and a per-user registry value at that program's build folder. Each test
 * loads a temporary help file, then either checks whether loading succeeds or reads the argument
 * line the viewer appended to HelpViewer.log. The constructor resets the folders and log, and
 * Dispose removes the registry key and help file.
 */
using Xunit;

namespace TorbeTra.HelpViewerClient.Tests
{
	// One class, so that the tests of the process-wide environment and registry run one at a time.
	public class HelpViewerClientTests : System.IDisposable
	{
		/// <summary>
		/// Climbs four folders up from the test output directory to the viewer program's bin
		/// folder.
		/// </summary>
		private static readonly string mStubFolder = System.IO.Path.GetFullPath(System.AppDomain.CurrentDomain.BaseDirectory + "/../../../../stubs/HelpViewer/bin");
		private readonly string mHelpFile = System.IO.Path.GetTempFileName();
		private readonly HelpViewerClient mClient = new HelpViewerClient();

		public HelpViewerClientTests()
		{
			// A null value removes ProgramFiles(x86), so only ProgramFiles leads to the viewer by
			// default.
			SetFolders(mStubFolder, null);
			// Clears the previous test's line, so ReadLog sees only this test's start.
			System.IO.File.Delete("HelpViewer.log");
		}

		public void Dispose()
		{
			// False keeps this from throwing when a test set no registry value.
			Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree("Software\\TorbeTra Software", false);
			System.IO.File.Delete(mHelpFile);
		}

		private static void SetFolders(string programFiles, string programFilesX86)
		{
			System.Environment.SetEnvironmentVariable("ProgramFiles", programFiles);
			System.Environment.SetEnvironmentVariable("ProgramFiles(x86)", programFilesX86);
		}

		private static void SetRegistryPath(string path)
		{
			Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\TorbeTra Software\\Help Viewer\\Global").SetValue("Path", path);
		}

		// The viewer is not waited on, so the line it records is awaited here.
		private string ReadLog()
		{
			string text = "";
			// Polls up to 200 times at 100 ms, about 20 seconds, until the log ends in a newline,
			// meaning the line is complete.
			for (int i = 0; i < 200 && text.EndsWith("\n") == false; i++)
			{
				System.Threading.Thread.Sleep(100);
				if (System.IO.File.Exists("HelpViewer.log")) { text = System.IO.File.ReadAllText("HelpViewer.log"); }
			}
			// Replaces the random temporary path with "help", so expected lines stay fixed.
			return text.TrimEnd().Replace(mHelpFile, "help");
		}

		[Fact]
		public void LoadFindsTheViewerFromTheRegistryAlone()
		{
			// With both folder variables removed, only the registry value can lead to the viewer.
			SetFolders(null, null);
			SetRegistryPath(mStubFolder + "/TorbeTra Software/TorbeTra Help Viewer V6.3/HelpViewer.app/HelpViewer.exe");
			Assert.True(mClient.TryLoad(mHelpFile));
		}

		[Fact]
		public void LoadFallsBackToTheFoldersWhenTheRegistryNamesNoFile()
		{
			SetRegistryPath(mStubFolder + "/HelpViewer.exe");
			Assert.True(mClient.TryLoad(mHelpFile));
		}

		[Fact]
		public void LoadSearchesProgramFilesX86WhenProgramFilesLacksTheViewer()
		{
			// The temporary folder lacks the viewer, so success must come from ProgramFiles(x86).
			SetFolders(System.IO.Path.GetTempPath(), mStubFolder);
			Assert.True(mClient.TryLoad(mHelpFile));
		}

		[Fact]
		public void MissingHelpFileOrViewerThrowsAndTryLoadReturnsFalse()
		{
			// Appending "x" names a help file that does not exist.
			Assert.StartsWith("Helpsystem does not exist: ", Assert.Throws<System.ArgumentException>(() => mClient.Load(mHelpFile + "x")).Message);
			Assert.False(mClient.TryLoad(mHelpFile + "x"));
			SetFolders(null, null);
			Assert.StartsWith("Help Viewer: Failed to locate", Assert.Throws<System.ArgumentException>(() => mClient.Load(mHelpFile)).Message);
			Assert.False(mClient.TryLoad(mHelpFile));
		}

		[Fact]
		public void ShowTopicStartsTheViewerWithTheFileAndCshid()
		{
			mClient.Load(mHelpFile);
			mClient.ShowTopic("42");
			Assert.Equal("[-file] [help] [-cshid] [42]", ReadLog());
		}

		[Fact]
		public void SearchStartsTheViewerWithTheText()
		{
			mClient.Load(mHelpFile);
			mClient.Search("help topics");
			Assert.Equal("[-file] [help] [-search] [help topics]", ReadLog());
		}

		[Fact]
		public void SearchFromATopicPassesAQuoteAndTrailingBackslashWhole()
		{
			mClient.Load(mHelpFile);
			// The embedded quotes and trailing backslash must reach the viewer as one unchanged
			// argument.
			mClient.Search("say \"hi\" C:\\dir\\", "42");
			Assert.Equal("[-file] [help] [-search] [say \"hi\" C:\\dir\\] [-cshid] [42]", ReadLog());
		}
	}
}
