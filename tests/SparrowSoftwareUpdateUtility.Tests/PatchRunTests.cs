using System.IO;
using Xunit;

namespace Sage.Install.Sparrow.Tests
{
	public class PatchRunTests
	{
		[Fact]
		public void SilentRunStagesBacksUpAndDeploysTheFiles()
		{
			PatchRun run = new PatchRun();
			File.WriteAllText(Path.Combine(run.Source, "readme.txt"), "new");
			run.Manifest(PatchRun.LocalFile("readme.txt", "")
				+ "<File SourceFile=\"PatchLog.xsl\" SourceFolder=\"Files.Support\" TargetFile=\"PatchLog.xsl\" TargetFolder=\"{App}\" BackupFolder=\"TP\"><SourceType>EMBEDDED</SourceType></File>");
			byte[] oldLib = File.ReadAllBytes(Path.Combine(run.App, "Lib.dll"));

			Assert.Equal(0, run.Start("/S:AD"));

			Assert.True(File.Exists(Path.Combine(run.PatchFolder, "Updates/TP/Lib.dll")));
			Assert.Equal("new", run.Text("Patch/Updates/TP/readme.txt"));
			Assert.Equal(oldLib, File.ReadAllBytes(Path.Combine(run.PatchFolder, "Backups/TP/Lib.dll")));
			Assert.Equal(File.ReadAllBytes(Path.Combine(run.Source, "Lib.dll")), File.ReadAllBytes(Path.Combine(run.App, "Lib.dll")));
			Assert.Equal("new", run.Text("App/readme.txt"));
			Assert.Equal(run.Text("Patch/PatchLog.xsl"), run.Text("Patch/Updates/TP/PatchLog.xsl"));
			Assert.Equal(run.Text("Patch/PatchLog.xsl"), run.Text("App/PatchLog.xsl"));
			Assert.Contains("Version:9.5.1", run.Text("Patch/Test Patch MANIFEST.txt"));
			Assert.True(File.Exists(Path.Combine(run.PatchFolder, "PatchManifest.xsl")));
			Assert.True(File.Exists(Path.Combine(run.PatchFolder, "PatchLog.xsl")));
			Assert.Contains("href=\"PatchManifest.xsl\"", run.Text("Patch/PatchManifest.xml"));
			string sLog = run.Succeeded();
			Assert.Contains("STAGE STARTED: BACKINGUP_FILES", sLog);
			Assert.Contains("STAGE STARTED: DEPLOYING_FILES", sLog);
		}

		[Fact]
		public void MissingProductChangesNothing()
		{
			PatchRun run = new PatchRun();
			File.WriteAllText(Path.Combine(run.Source, "readme.txt"), "new");
			run.Manifest(PatchRun.LocalFile("readme.txt", ""), sKeyFile: "{App}/Absent.txt");
			byte[] oldLib = File.ReadAllBytes(Path.Combine(run.App, "Lib.dll"));

			Assert.Equal(0, run.Start("/S:AD"));

			Assert.Equal(oldLib, File.ReadAllBytes(Path.Combine(run.App, "Lib.dll")));
			Assert.False(File.Exists(Path.Combine(run.App, "readme.txt")));
			Assert.False(Directory.Exists(Path.Combine(run.PatchFolder, "Backups")));
			Assert.Contains("Test Product is not installed", run.Log());
		}
	}
}
