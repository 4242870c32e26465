using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security;
using System.Windows.Forms;
using System.Xml;
using Microsoft.CSharp;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Sage.Install.Sparrow.Tests
{
	/// <summary>
	/// A folder holding a copy of the utility with its PatchManifest.xml, an installed product
	/// (App/Lib.dll 1.5.0.0, its KeyFile) and the update's sources (Source/Lib.dll 2.0.0.0);
	/// runs the utility as a user starts it.
	/// </summary>
	public sealed class PatchRun
	{
		/// <summary>
		/// Compiled once, then shared by every run in the test process; the unsynchronised check
		/// below relies on tests not running in parallel.
		/// </summary>
		private static byte[] _oldLib;
		private static byte[] _newLib;

		public readonly string Root;
		public readonly string App;
		public readonly string Source;
		public readonly string PatchFolder;
		public readonly string StubLog;
		public string Accounting;

		public PatchRun()
		{
			// A fresh folder per run, so runs never see each other's files.
			Root = Path.Combine(Path.GetTempPath(), "sparrow-" + Guid.NewGuid().ToString("N"));
			App = Path.Combine(Root, "App");
			Source = Path.Combine(Root, "Source");
			PatchFolder = Path.Combine(Root, "Patch");
			StubLog = Path.Combine(Root, "stubs.log");
			Directory.CreateDirectory(App);
			Directory.CreateDirectory(Source);
			string sBin = AppDomain.CurrentDomain.BaseDirectory;
			foreach (string sFile in Directory.GetFiles(sBin))
				if (!Path.GetFileName(sFile).StartsWith("xunit") && !Path.GetFileName(sFile).StartsWith("Microsoft.TestPlatform"))
					File.Copy(sFile, Path.Combine(Root, Path.GetFileName(sFile)));

			if (_oldLib == null)
			{
				_oldLib = Assembly("1.5.0.0");
				_newLib = Assembly("2.0.0.0");
			}
			File.WriteAllBytes(Path.Combine(App, "Lib.dll"), _oldLib);
			File.WriteAllBytes(Path.Combine(Source, "Lib.dll"), _newLib);
		}

		/// <summary>
		/// Writes PatchManifest.xml beside the exe: product TP with the version-gated Lib.dll and sFiles;
		/// {Root}, {App} and {Source} stand for those folders.
		/// </summary>
		public void Manifest(string sFiles, string sAttributes = "", string sPatchXml = "", string sProductXml = "", string sKeyFile = "{App}/Lib.dll")
		{
			string sXml = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n"
				+ "<Patch Name=\"Test Patch\" PatchVersion=\"9.5.1\" PatchSuiteBuild=\"100\" AppliesTo=\"Test Product\" PatchLocalLocation=\"{Root}/Patch\" " + sAttributes + ">" + sPatchXml
				+ "<Products><Product Name=\"TP\" ProductManifestVersion=\"9.5.1\" KeyFile=\"" + sKeyFile + "\"><Files>"
				+ LocalFile("Lib.dll", "Backup=\"true\" BackupFolder=\"TP\" MinVersion=\"1.0.0.0\" MaxVersion=\"1.9.0.0\"")
				+ sFiles + "</Files>" + sProductXml + "</Product></Products></Patch>";
			// The placeholders are replaced after the parts are joined, so sFiles, sPatchXml and
			// sProductXml may use them too.
			File.WriteAllText(Path.Combine(Root, "PatchManifest.xml"), sXml.Replace("{App}", App).Replace("{Source}", Source).Replace("{Root}", Root));
		}

		/// <summary>A LOCAL File from {Source} to {App}, or to the TargetFolder in sAttributes.</summary>
		public static string LocalFile(string sName, string sAttributes)
		{
			// A default is added only when absent: LocalFile("b.txt", "") gives
			// TargetFolder="{App}" BackupFolder="TP".
			if (!sAttributes.Contains("TargetFolder="))
				sAttributes += " TargetFolder=\"{App}\"";
			if (!sAttributes.Contains("BackupFolder="))
				sAttributes += " BackupFolder=\"TP\"";
			return "<File SourceFile=\"" + sName + "\" SourceFolder=\"{Source}\" TargetFile=\"" + sName + "\" " + sAttributes + "><SourceType>LOCAL</SourceType></File>";
		}

		/// <summary>An external action whose program does not exist: the update fails after the files are deployed.</summary>
		public const string MissingExternalAction = "<ExternalActions><ExternalAction Name=\"Missing\" ActionType=\"LAUNCH_EXE\" File=\"{Root}/missing\" Flags=\"\" Wait=\"true\" /></ExternalActions>";

		/// <summary>Writes the file with an old modification time, as an installed file.</summary>
		public static void Installed(string sFile, string sText)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(sFile));
			File.WriteAllText(sFile, sText);
			// Ten days old, older than anything the test writes later.
			File.SetLastWriteTime(sFile, DateTime.Now.AddDays(-10));
		}

		private static byte[] Assembly(string sVersion)
		{
			CompilerParameters parameters = new CompilerParameters();
			// Compiled to a temporary file that is read back and deleted; only the bytes are kept.
			parameters.OutputAssembly = Path.Combine(Path.GetTempPath(), "sparrow-lib-" + Guid.NewGuid().ToString("N") + ".dll");
			CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters,
				"[assembly: System.Reflection.AssemblyFileVersion(\"" + sVersion + "\")] class C {}");
			Assert.Empty(results.Errors);
			byte[] bytes = File.ReadAllBytes(parameters.OutputAssembly);
			File.Delete(parameters.OutputAssembly);
			return bytes;
		}

		/// <summary>A key of HKEY_LOCAL_MACHINE in the run's own Mono registry (MONO_REGISTRY_PATH).</summary>
		public void Registry(string sSubKey, params string[] nameValues)
		{
			// Mono's file-based registry: the key path in lower case, its values in values.xml.
			// nameValues are name/value pairs; an odd count overruns the array.
			string sDir = Path.Combine(Root, "Registry/LocalMachine/" + sSubKey.Replace('\\', '/').ToLower());
			Directory.CreateDirectory(sDir);
			string sXml = "<values>\n";
			for (int i = 0; i < nameValues.Length; i += 2)
				sXml += "<value name=\"" + SecurityElement.Escape(nameValues[i]) + "\" type=\"string\">" + SecurityElement.Escape(nameValues[i + 1]) + "</value>\n";
			File.WriteAllText(Path.Combine(sDir, "values.xml"), sXml + "</values>\n");
		}

		public string RegistryValues(string sSubKey)
		{
			string sFile = Path.Combine(Root, "Registry/LocalMachine/" + sSubKey.Replace('\\', '/').ToLower() + "/values.xml");
			return File.Exists(sFile) ? File.ReadAllText(sFile) : null;
		}

		/// <summary>Registers a Timberline accounting server: {Root}/Acc (with Wininst), {Root}/TSO/Shared.</summary>
		public void AccountingServer()
		{
			Accounting = Path.Combine(Root, "Acc");
			Directory.CreateDirectory(Path.Combine(Accounting, "Wininst"));
			Directory.CreateDirectory(Path.Combine(Root, "TSO/Shared"));
			Directory.CreateDirectory(Path.Combine(Root, "TSO/System"));
			Registry(@"Software\Timberline\General", "Shared Directory", Path.Combine(Root, "TSO/Shared"), "System Directory", Path.Combine(Root, "TSO/System"));
			Registry(@"Software\Timberline\OfficeInstalls\Accounting", "CurrentVersion", "9.5");
			Registry(@"Software\Timberline\OfficeInstalls\Accounting\9.5", "InstallPath", Accounting, "InstallType", "SERVER");
		}

		/// <summary>Starts `mono SparrowSoftwareUpdateUtility.exe sArgs` as the README does and waits for it.</summary>
		public int Start(string sArgs)
		{
			ProcessStartInfo info = new ProcessStartInfo("mono", "SparrowSoftwareUpdateUtility.exe " + sArgs);
			info.WorkingDirectory = Root;
			info.UseShellExecute = false;
			// Each run gets its own registry, stub log and service states; the stubs folder leads
			// PATH (":" as on Unix), so stub programs are found before any real ones.
			info.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(Root, "Registry");
			info.EnvironmentVariables["STUB_LOG"] = StubLog;
			info.EnvironmentVariables["STUB_SERVICES"] = Path.Combine(Root, "Services");
			info.EnvironmentVariables["windir"] = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "stubs/windir");
			info.EnvironmentVariables["PATH"] = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "stubs") + ":" + Environment.GetEnvironmentVariable("PATH");
			using (Process process = Process.Start(info))
			{
				// After three minutes the process is killed, so a hung dialog cannot stall the
				// suite.
				if (!process.WaitForExit(180000))
				{
					process.Kill();
					throw new TimeoutException("The utility did not end.");
				}
				return process.ExitCode;
			}
		}

		/// <summary>
		/// Runs the engine in this process, the manifest beside the exe, in the default dialog mode
		/// (or the manifest's SilentMode). A timer answers each dialog the engine shows, in turn;
		/// returns the dialogs' titles.
		/// </summary>
		public List<string> RunInProcess(params Action<Form>[] answers)
		{
			string sBin = AppDomain.CurrentDomain.BaseDirectory;
			string sManifest = Path.Combine(sBin, "PatchManifest.xml");
			// The in-process engine reads the manifest beside the test's own exe, not Root; it is
			// deleted in the finally so the next test does not read it.
			File.Copy(Path.Combine(Root, "PatchManifest.xml"), sManifest, true);
			Environment.SetEnvironmentVariable("STUB_LOG", StubLog);
			// Prepended only once, however many runs share this process.
			if (!Environment.GetEnvironmentVariable("PATH").StartsWith(Path.Combine(sBin, "stubs")))
				Environment.SetEnvironmentVariable("PATH", Path.Combine(sBin, "stubs") + ":" + Environment.GetEnvironmentVariable("PATH"));

			List<string> titles = new List<string>();
			Form current = null;
			// A Windows Forms timer ticks on the UI thread, also inside a modal dialog's message
			// loop, so it can answer the dialog that blocks the engine.
			Timer timer = new Timer();
			timer.Interval = 200;
			timer.Tick += delegate
			{
				// A dialog still open is answered again (its answer did not close it yet)...
				if (current == null || !current.Visible)
				{
					// The last visible modal form is the dialog on top.
					current = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
					if (current == null)
						return;
					titles.Add(current.Text);
				}
				// The nth dialog seen gets answers[n - 1]; dialogs beyond the answers are closed.
				// With two answers, a third dialog is closed.
				if (titles.Count <= answers.Length)
					answers[titles.Count - 1](current);
				else
					current.Close();
			};
			timer.Start();
			try
			{
				// The constructor runs the whole update and returns when it ends.
				new PatchEngine();
			}
			finally
			{
				timer.Stop();
				File.Delete(sManifest);
			}
			return titles;
		}

		/// <summary>An answer: clicks the dialog's button of that text.</summary>
		public static Action<Form> Click(string sButton)
		{
			return delegate(Form form)
			{
				// "&" marks the access key, so "&Retry" matches "Retry". First throws if no button
				// has that text.
				Controls(form).OfType<Button>().First(b => b.Text.Replace("&", "") == sButton).PerformClick();
			};
		}

		/// <summary>An answer: types the text into the dialog's text box and clicks OK.</summary>
		public static Action<Form> Type(string sText)
		{
			return delegate(Form form)
			{
				Controls(form).OfType<TextBox>().First().Text = sText;
				Click("OK")(form);
			};
		}

		/// <summary>
		/// Depth first, each control before its children.
		/// </summary>
		public static IEnumerable<Control> Controls(Control parent)
		{
			foreach (Control control in parent.Controls)
			{
				yield return control;
				foreach (Control child in Controls(control))
					yield return child;
			}
		}

		/// <summary>The messages of the XML log that the run wrote into the patch folder.</summary>
		public string Log()
		{
			// Single throws unless exactly one log is there; tests that run twice delete the first
			// log.
			string sLog = Directory.GetFiles(PatchFolder, "Test Patch *.xml").Single();
			XmlDocument doc = new XmlDocument();
			doc.Load(sLog);
			return string.Join("\n", doc.SelectNodes("/PatchLog/LogEntries/LogEntry/Message").Cast<XmlNode>().Select(n => n.InnerText));
		}

		/// <summary>Asserts the run went through to the external actions with no exception.</summary>
		public string Succeeded()
		{
			string sLog = Log();
			// Success means the run reached the external actions stage and logged no exception.
			Assert.Contains("STAGE STARTED: LAUNCHING_EXTERNAL_ACTIONS", sLog);
			Assert.DoesNotContain("EXCEPTION", sLog);
			return sLog;
		}

		public string Text(string sRelative)
		{
			return File.ReadAllText(Path.Combine(Root, sRelative));
		}
	}
}
