using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using Microsoft.CSharp;

namespace Sage.Install.Sparrow.Tests
{
	/// <summary>
	/// A folder holding a copy of the utility, its PatchManifest.xml, an installed product
	/// (App) and the update's sources (Source); runs the utility as a user starts it.
	/// </summary>
	public sealed class PatchRun
	{
		public readonly string Root;
		public readonly string App;
		public readonly string Source;
		public readonly string PatchFolder;

		public PatchRun()
		{
			Root = Path.Combine(Path.GetTempPath(), "sparrow-" + Guid.NewGuid().ToString("N"));
			App = Path.Combine(Root, "App");
			Source = Path.Combine(Root, "Source");
			PatchFolder = Path.Combine(Root, "Patch");
			Directory.CreateDirectory(App);
			Directory.CreateDirectory(Source);
			string sBin = AppDomain.CurrentDomain.BaseDirectory;
			foreach (string sFile in Directory.GetFiles(sBin))
				if (!Path.GetFileName(sFile).StartsWith("xunit") && !Path.GetFileName(sFile).StartsWith("Microsoft.TestPlatform"))
					File.Copy(sFile, Path.Combine(Root, Path.GetFileName(sFile)));
		}

		/// <summary>Writes PatchManifest.xml beside the exe; {Root} stands for this folder.</summary>
		public void Manifest(string sXml)
		{
			File.WriteAllText(Path.Combine(Root, "PatchManifest.xml"), sXml.Replace("{Root}", Root));
		}

		/// <summary>Compiles an assembly whose file version is sVersion into sFolder.</summary>
		public static string Assembly(string sFolder, string sName, string sVersion)
		{
			CompilerParameters parameters = new CompilerParameters();
			parameters.OutputAssembly = Path.Combine(sFolder, sName);
			CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters,
				"[assembly: System.Reflection.AssemblyFileVersion(\"" + sVersion + "\")] class C {}");
			Xunit.Assert.Empty(results.Errors);
			return parameters.OutputAssembly;
		}

		/// <summary>Starts `mono SparrowSoftwareUpdateUtility.exe sArgs` and waits for it.</summary>
		public int Start(string sArgs)
		{
			ProcessStartInfo info = new ProcessStartInfo("mono", "SparrowSoftwareUpdateUtility.exe " + sArgs);
			info.WorkingDirectory = Root;
			info.UseShellExecute = false;
			using (Process process = Process.Start(info))
			{
				if (!process.WaitForExit(180000))
				{
					process.Kill();
					throw new TimeoutException("The utility did not end.");
				}
				return process.ExitCode;
			}
		}

		/// <summary>The XML log the run wrote into the patch folder.</summary>
		public XmlDocument Log()
		{
			string sLog = Directory.GetFiles(PatchFolder, "*.xml").Single(f => Path.GetFileName(f) != "PatchManifest.xml" && Path.GetFileName(f) != "TempLog.xml");
			XmlDocument doc = new XmlDocument();
			doc.Load(sLog);
			return doc;
		}

		public string LogText()
		{
			return string.Join("\n", Log().SelectNodes("/PatchLog/LogEntries/LogEntry/Message").Cast<XmlNode>().Select(n => n.InnerText));
		}
	}
}
