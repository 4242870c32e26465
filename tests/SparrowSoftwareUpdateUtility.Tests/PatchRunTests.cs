/*
 * Runs the utility as a separate silent "/S:AD" process in a fresh folder for each scenario and
 * expects exit code 0. It then checks the staged, backed-up and deployed files, the XML log, the
 * service status files and the lines appended to StubLog. The scenarios are staging, services with
 * rollback, GAC and COM+ registration, and a product that is not installed.
 */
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
			// The source is read-only: it must stay so, while its deployed copy must not.
			File.SetAttributes(Path.Combine(run.Source, "readme.txt"), FileAttributes.ReadOnly);
			// An EMBEDDED file is staged and deployed like the others; its text must match the
			// PatchLog.xsl that the run writes into the patch folder.
			run.Manifest(PatchRun.LocalFile("readme.txt", "")
				+ "<File SourceFile=\"PatchLog.xsl\" SourceFolder=\"Files.Support\" TargetFile=\"PatchLog.xsl\" TargetFolder=\"{App}\" BackupFolder=\"TP\"><SourceType>EMBEDDED</SourceType></File>");
			byte[] oldLib = File.ReadAllBytes(Path.Combine(run.App, "Lib.dll"));

			Assert.Equal(0, run.Start("/S:AD"));

			// Updates are staged under their BackupFolder, TP, and the old Lib.dll is kept under
			// Backups/TP.
			Assert.True(File.Exists(Path.Combine(run.PatchFolder, "Updates/TP/Lib.dll")));
			Assert.Equal("new", run.Text("Patch/Updates/TP/readme.txt"));
			Assert.Equal(oldLib, File.ReadAllBytes(Path.Combine(run.PatchFolder, "Backups/TP/Lib.dll")));
			Assert.Equal(File.ReadAllBytes(Path.Combine(run.Source, "Lib.dll")), File.ReadAllBytes(Path.Combine(run.App, "Lib.dll")));
			Assert.Equal("new", run.Text("App/readme.txt"));
			Assert.Equal(FileAttributes.ReadOnly, File.GetAttributes(Path.Combine(run.Source, "readme.txt")) & FileAttributes.ReadOnly);
			Assert.NotEqual(FileAttributes.ReadOnly, File.GetAttributes(Path.Combine(run.App, "readme.txt")) & FileAttributes.ReadOnly);
			Assert.Equal(run.Text("Patch/PatchLog.xsl"), run.Text("Patch/Updates/TP/PatchLog.xsl"));
			Assert.Equal(run.Text("Patch/PatchLog.xsl"), run.Text("App/PatchLog.xsl"));
			Assert.Contains("Version:9.5.1", run.Text("Patch/Test Patch MANIFEST.txt"));
			Assert.True(File.Exists(Path.Combine(run.PatchFolder, "PatchManifest.xsl")));
			Assert.True(File.Exists(Path.Combine(run.PatchFolder, "PatchLog.xsl")));
			Assert.Contains("href=\"PatchManifest.xsl\"", run.Text("Patch/PatchManifest.xml"));
			string sLog = run.Succeeded();
			Assert.Contains("STAGE STARTED: BACKINGUP_FILES", sLog);
			Assert.Contains("STAGE STARTED: DEPLOYING_FILES", sLog);

			// The patch folder beside the exe: the manifest read there is written there again.
			PatchRun beside = new PatchRun();
			beside.Manifest("");
			string sManifest = Path.Combine(beside.Root, "PatchManifest.xml");
			// Points PatchLocalLocation at the exe folder itself, so the manifest is rewritten in
			// the same place it was read from.
			File.WriteAllText(sManifest, File.ReadAllText(sManifest).Replace(beside.PatchFolder, beside.Root));

			Assert.Equal(0, beside.Start("/S:AD"));

			Assert.Contains("href=\"PatchManifest.xsl\"", beside.Text("PatchManifest.xml"));
			Assert.Equal(File.ReadAllBytes(Path.Combine(beside.Source, "Lib.dll")), File.ReadAllBytes(Path.Combine(beside.App, "Lib.dll")));
		}

		[Fact]
		public void ServicesAreStoppedReinstalledAndStartedAndRolledBack()
		{
			PatchRun run = new PatchRun();
			// Gamma has no status file in the Services folder, so it is not a service on the
			// machine, and the log must never name it.
			string sServices = "<Services><Service Name=\"Alpha\" Stop=\"true\" Restart=\"true\" />"
				+ "<Service Name=\"Beta\" FileName=\"{App}/Beta.exe\" Stop=\"true\" Restart=\"true\" UnInstall=\"true\" ReInstall=\"true\" />"
				+ "<Service Name=\"Gamma\" Stop=\"true\" /></Services>";
			string sBeta = Path.Combine(run.App, "Beta.exe");
			// Beta is uninstalled and then installed, one InstallUtil line each, appended to
			// StubLog by the InstallUtil.exe found on the PATH that Start sets.
			string sInstallUtil = "InstallUtil.exe /u /LogFile= " + sBeta + "\nInstallUtil.exe /LogFile= " + sBeta + "\n";
			File.WriteAllText(sBeta, "service");
			Directory.CreateDirectory(Path.Combine(run.Root, "Services"));
			File.WriteAllText(Path.Combine(run.Root, "Services/Alpha"), "Running");
			File.WriteAllText(Path.Combine(run.Root, "Services/Beta"), "Running");
			byte[] oldLib = File.ReadAllBytes(Path.Combine(run.App, "Lib.dll"));
			run.Manifest("", sProductXml: sServices);

			Assert.Equal(0, run.Start("/S:AD"));

			string sLog = run.Succeeded();
			// The order is to stop every service, uninstall, install, then start every service.
			Assert.Contains("Stopping Service: Alpha\nStopping Service: Beta\nSTAGE STARTED: UNINSTALL_SERVICES\nUninstalling Service: Beta", sLog);
			Assert.Contains("Installing Service: Beta\nSTAGE STARTED: STARTING_SERVICES\nStarting Service: Alpha\nStarting Service: Beta\n", sLog);
			Assert.DoesNotContain("Gamma", sLog);
			Assert.Equal(sInstallUtil, File.ReadAllText(run.StubLog));
			// Each status file is rewritten with a newline by each Stop and Start, ending
			// "Running\n".
			Assert.Equal(new[] { "Running\n", "Running\n" }, new[] { run.Text("Services/Alpha"), run.Text("Services/Beta") });
			Assert.Equal(File.ReadAllBytes(Path.Combine(run.Source, "Lib.dll")), File.ReadAllBytes(Path.Combine(run.App, "Lib.dll")));

			// Again, failing after the services were started: they are rolled back and end running.
			File.WriteAllBytes(Path.Combine(run.App, "Lib.dll"), oldLib);
			Directory.Delete(run.PatchFolder, true);
			run.Manifest("", sProductXml: sServices + PatchRun.MissingExternalAction);

			Assert.Equal(0, run.Start("/S:AD"));

			Assert.Contains("STAGE STARTED: ROLLING_BACK\nStopping service Alpha\nStopping service Beta\nUninstalling service Beta", run.Log());
			// Three uninstall and install pairs: one from the first run, one from the second run's
			// deployment and one from its rollback.
			Assert.Equal(sInstallUtil + sInstallUtil + sInstallUtil, File.ReadAllText(run.StubLog));
			Assert.Equal(new[] { "Running\n", "Running\n" }, new[] { run.Text("Services/Alpha"), run.Text("Services/Beta") });
			Assert.Equal(oldLib, File.ReadAllBytes(Path.Combine(run.App, "Lib.dll")));

			// InstallUtil failing on a service exe that does not exist fails the update, uninstalling or installing.
			foreach (string sAction in new[] { "UnInstall", "ReInstall" })
			{
				// Delta.exe is never created, so InstallUtil returns 1, whether uninstalling or
				// installing, and the update rolls back.
				PatchRun failing = new PatchRun();
				Directory.CreateDirectory(Path.Combine(failing.Root, "Services"));
				File.WriteAllText(Path.Combine(failing.Root, "Services/Delta"), "Running");
				failing.Manifest("", sProductXml: "<Services><Service Name=\"Delta\" FileName=\"{App}/Delta.exe\" " + sAction + "=\"true\" /></Services>");

				Assert.Equal(0, failing.Start("/S:AD"));

				string sFailed = failing.Log();
				Assert.Contains((sAction == "UnInstall" ? "Unable to uninstall" : "Unable to install") + " the service Delta: InstallUtil.exe returned 1", sFailed);
				Assert.Contains("STAGE STARTED: ROLLING_BACK", sFailed);
			}
		}

		[Fact]
		public void GacAndComPlusFilesArePassedToPublish()
		{
			PatchRun run = new PatchRun();
			File.WriteAllText(Path.Combine(run.Source, "a.dll"), "a");
			File.WriteAllText(Path.Combine(run.Source, "b.dll"), "b");
			run.Manifest(PatchRun.LocalFile("a.dll", "GACInstall=\"true\"") + PatchRun.LocalFile("b.dll", "RegisterAssembly=\"true\""));

			Assert.Equal(0, run.Start("/S:AD"));

			run.Succeeded();
			// Each flagged file is passed to Publish once, in manifest order, and the Publish
			// class appends one line per call to StubLog.
			Assert.Equal("GacInstall " + Path.Combine(run.App, "a.dll") + "\nRegisterAssembly " + Path.Combine(run.App, "b.dll") + "\n", File.ReadAllText(run.StubLog));
			Assert.Equal("b", run.Text("App/b.dll"));
		}

		[Fact]
		public void MissingProductChangesNothing()
		{
			PatchRun run = new PatchRun();
			File.WriteAllText(Path.Combine(run.Source, "readme.txt"), "new");
			// The KeyFile is missing, so the product counts as not installed: nothing is backed up
			// or deployed, and the process still exits with 0.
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
