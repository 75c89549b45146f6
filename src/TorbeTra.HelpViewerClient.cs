/*
 * Locates an external help viewer and launches it on a help file with a topic or search request.
 * Load checks the help file, then takes the viewer path from a per-user registry value or from a
 * fixed path under the Program Files folders, keeping both paths in fields. ShowTopic and Search
 * pass name/value pairs to Do, which builds the quoted command line that StartViewer runs. Load
 * must succeed first.
 */
namespace TorbeTra.HelpViewerClient
{
	public class HelpViewerClient
	{
		private string mHelpSystemPath;
		private string mHelpViewerPath;

		public HelpViewerClient()
		{

		}

		/// <summary>
		/// Turns any failure from Load, such as a missing help file or viewer, into false.
		/// </summary>
		public bool TryLoad(string helpsystem)
		{
			try
			{
				this.Load(helpsystem);
				return true;
			}
			catch (System.Exception)
			{
				return false;
			}
		}

		public void Load(string helpsystem)
		{
			if (System.IO.File.Exists(helpsystem) == false) { throw new System.ArgumentException("Helpsystem does not exist: " + helpsystem); }
			mHelpSystemPath = helpsystem;

			try
			{
				// A missing key leaves key null, so GetValue throws; the empty catch then falls
				// through to the folder search.
				using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\TorbeTra Software\\Help Viewer\\Global", false))
				{
					string path = (string)key.GetValue("Path");
					if (path != null && System.IO.File.Exists(path))
					{
						mHelpViewerPath = path;
					}
				}
			}
			catch (System.Exception)
			{
			}

			// A viewer path kept from an earlier Load also skips this search.
			if (mHelpViewerPath == null)
			{
				string[] envvars = { "ProgramFiles", "ProgramFiles(x86)" };
				string expath = @"TorbeTra Software\TorbeTra Help Viewer V6.3\HelpViewer.app\HelpViewer.exe";
				bool exists = false;

				// ProgramFiles is tried before ProgramFiles(x86), and the first existing file
				// wins.
				foreach (string envvar in envvars)
				{
					string progfiles = System.Environment.GetEnvironmentVariable(envvar);
					string fullpath = string.Format(@"{0}\{1}", progfiles, expath);
					if (System.IO.File.Exists(fullpath))
					{
						exists = true;
						mHelpViewerPath = fullpath;
						break;
					}
				}

				if (exists == false)
				{
					throw new System.ArgumentException("Help Viewer: Failed to locate TorbeTra Help Viewer (is it installed?)");
				}
			}
		}

		public void ShowTopic(string cshid)
		{
			Do("cshid", cshid);
		}

		public void Search(string searchString)
		{
			Do("search", searchString);
		}

		public void Search(string searchString, string cshid)
		{
			Do("search", searchString, "cshid", cshid);
		}

		private void StartViewer(string arguments)
		{
			System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo();
			info.FileName = mHelpViewerPath;
			info.Arguments = arguments;
			info.UseShellExecute = true;
			info.RedirectStandardOutput = false;
			info.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
			info.CreateNoWindow = false;

			// Disposing releases only the Process handle; the viewer keeps running and is not
			// waited on.
			using (System.Diagnostics.Process p = new System.Diagnostics.Process())
			{
				p.StartInfo = info;
				p.Start();
			}
		}

		private void Do(params string[] arguments)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append(string.Format("-file \"{0}\" ", EscapeQuoted(mHelpSystemPath)));
			// Even indices are switch names and odd ones are quoted values:
			// Do("search","x","cshid","7") appends -search "x" -cshid "7" after -file.
			for (int i = 0; i < arguments.Length; i++)
			{
				if (i % 2 == 0) { sb.Append(string.Format("-{0} ", arguments[i])); }
				else { sb.Append(string.Format("\"{0}\" ", EscapeQuoted(arguments[i]))); }
			}
			StartViewer(sb.ToString());
		}

		private static string EscapeQuoted(string value)
		{
			// Follows Windows argument quoting: a run of backslashes before a quote is doubled
			// plus one to escape it, so a\"b becomes a\\\"b.
			if (value == null) { return value; }
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			int backslashes = 0;
			foreach (char c in value)
			{
				if (c == '\\') { backslashes++; }
				else if (c == '"') { sb.Append('\\', backslashes + 1); backslashes = 0; }
				else { backslashes = 0; }
				sb.Append(c);
			}
			// Trailing backslashes are doubled because a closing quote follows, so C:\dir\ becomes
			// C:\dir\\.
			sb.Append('\\', backslashes);
			return sb.ToString();
		}
	}
}
