using System.IO;
using Xunit;

namespace Sage.Install.Sparrow.Tests
{
	public class PatchRunTests
	{
		private const string Manifest = @"<?xml version=""1.0"" encoding=""utf-8""?>
<Patch Name=""Test Patch"" PatchVersion=""1.0"" PatchSuiteBuild=""100"" AppliesTo=""Test Product"" PatchLocalLocation=""{Root}/Patch"" SuiteName="""" SuiteVersion="""" AssociatedApplications="""" PMProductVersionsMustContain="""">
  <Products>
    <Product Name=""TP"" KeyFile=""{Root}/App/KEYFILE"">
      <Files>
        <File SourceFile=""Lib.dll"" SourceFolder=""{Root}/Source"" TargetFile=""Lib.dll"" TargetFolder=""{Root}/App"" Backup=""true"" BackupFolder=""TP"" MinVersion=""1.0.0.0"" MaxVersion=""1.9.0.0""><SourceType>LOCAL</SourceType></File>
        <File SourceFile=""readme.txt"" SourceFolder=""{Root}/Source"" TargetFile=""readme.txt"" TargetFolder=""{Root}/App"" BackupFolder=""TP""><SourceType>LOCAL</SourceType></File>
      </Files>
    </Product>
  </Products>
</Patch>";

		private static PatchRun Installed(string sKeyFile)
		{
			PatchRun run = new PatchRun();
			File.WriteAllText(Path.Combine(run.App, "Key.txt"), "key");
			PatchRun.Assembly(run.App, "Lib.dll", "1.5.0.0");
			PatchRun.Assembly(run.Source, "Lib.dll", "2.0.0.0");
			File.WriteAllText(Path.Combine(run.Source, "readme.txt"), "new");
			run.Manifest(Manifest.Replace("KEYFILE", sKeyFile));
			return run;
		}

		[Fact]
		public void SilentRunStagesBacksUpAndDeploysTheFiles()
		{
			PatchRun run = Installed("Key.txt");
			byte[] oldLib = File.ReadAllBytes(Path.Combine(run.App, "Lib.dll"));

			Assert.Equal(0, run.Start("/S:AD"));

			Assert.True(File.Exists(Path.Combine(run.PatchFolder, "Updates/TP/Lib.dll")));
			Assert.True(File.Exists(Path.Combine(run.PatchFolder, "Updates/TP/readme.txt")));
			Assert.Equal(oldLib, File.ReadAllBytes(Path.Combine(run.PatchFolder, "Backups/TP/Lib.dll")));
			Assert.Equal(File.ReadAllBytes(Path.Combine(run.Source, "Lib.dll")), File.ReadAllBytes(Path.Combine(run.App, "Lib.dll")));
			Assert.Equal("new", File.ReadAllText(Path.Combine(run.App, "readme.txt")));
			Assert.True(File.Exists(Path.Combine(run.PatchFolder, "Test Patch MANIFEST.txt")));
			Assert.True(File.Exists(Path.Combine(run.PatchFolder, "PatchManifest.xsl")));
			Assert.True(File.Exists(Path.Combine(run.PatchFolder, "PatchLog.xsl")));
			Assert.Contains("PatchManifest.xsl", File.ReadAllText(Path.Combine(run.PatchFolder, "PatchManifest.xml")));
			string sLog = run.LogText();
			Assert.Contains("STAGE STARTED: DEPLOYING_FILES", sLog);
			Assert.Contains("STAGE STARTED: LAUNCHING_EXTERNAL_ACTIONS", sLog);
			Assert.DoesNotContain("EXCEPTION", sLog);
		}

		[Fact]
		public void MissingProductChangesNothing()
		{
			PatchRun run = Installed("Absent.txt");
			byte[] oldLib = File.ReadAllBytes(Path.Combine(run.App, "Lib.dll"));

			Assert.Equal(0, run.Start("/S:AD"));

			Assert.Equal(oldLib, File.ReadAllBytes(Path.Combine(run.App, "Lib.dll")));
			Assert.False(File.Exists(Path.Combine(run.App, "readme.txt")));
			Assert.False(Directory.Exists(Path.Combine(run.PatchFolder, "Backups")));
			Assert.Contains("Test Product is not installed", run.LogText());
		}
	}
}
