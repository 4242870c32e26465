/*
 * Covers the update paths that do not simply go through: the welcome being cancelled, custom
 * dialogs, requirement refusals, a patch applied twice, banned processes, a locked file and a
 * failure after deployment. Some tests run the engine in this process and answer each dialog in
 * turn, then compare the list of dialog titles with the expected sequence. Others start a separate
 * silent "/S:AD" process and expect exit code 0 whatever happened. The effect is then read from
 * the files and the XML log.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Sage.Install.Sparrow.Tests
{
	/// <summary>The paths where the update does not simply go through: refusals, dialogs, failures.</summary>
	public class DialogTests
	{
		/// <summary>
		/// a.txt is installed with a ten-day-old time and updated with a backup. sAttributes go on
		/// the Patch element, sPatchXml goes inside Patch before Products, and sProductXml goes
		/// after the product's Files.
		/// </summary>
		private static PatchRun Run(string sFiles, string sAttributes = "", string sPatchXml = "", string sProductXml = "")
		{
			PatchRun run = new PatchRun();
			PatchRun.Installed(Path.Combine(run.App, "a.txt"), "old a");
			File.WriteAllText(Path.Combine(run.Source, "a.txt"), "new a");
			run.Manifest(PatchRun.LocalFile("a.txt", "Backup=\"true\"") + sFiles, sAttributes, sPatchXml, sProductXml);
			return run;
		}

		/// <summary>
		/// Copies sleep under the name that Banned lists, so a process of that name runs for 120
		/// seconds. The caller must kill it and wait for it to exit.
		/// </summary>
		private static Process StartBanned(PatchRun run)
		{
			string sProgram = Path.Combine(run.Root, "sparrowbanned");
			File.Copy("/bin/sleep", sProgram);
			Process.Start("chmod", "+x " + sProgram).WaitForExit();
			return Process.Start(sProgram, "120");
		}

		private static string Banned(string sHandling)
		{
			return "<BannedProcesses><BannedProcess Name=\"sparrowbanned\" Handling=\"" + sHandling + "\" FailureMessage=\"Banned is running.\" AdviceMessage=\"Close Banned.\" /></BannedProcesses>";
		}

		[Fact]
		public void CustomDialogsSetTheVariablesOfTheTargets()
		{
			// b.txt goes to a folder built from both dialog variables. The first Data answer does
			// not exist, so with MustExist the engine shows "Path Not Found" and then asks for the
			// folder again.
			PatchRun run = Run(PatchRun.LocalFile("b.txt", "TargetFolder=\"[DataPath]/[SubName]\""), "",
				"<CustomDialogs><CustomDialog Name=\"Sub\" DialogType=\"TEXT_INPUT\" Caption=\"Sub folder\" DialogText=\"Which sub folder?\" VariableName=\"[SubName]\" VariableValue=\"\" />"
				+ "<CustomDialog Name=\"Data\" DialogType=\"PATH_INPUT\" Caption=\"Data folder\" DialogText=\"Where is the data?\" VariableName=\"[DataPath]\" VariableValue=\"\" MustExist=\"true\" /></CustomDialogs>");
			File.WriteAllText(Path.Combine(run.Source, "b.txt"), "new b");
			string sData = Path.Combine(run.Root, "Data");
			Directory.CreateDirectory(Path.Combine(sData, "Sub"));

			Assert.Equal(new[] { "Sub folder", "Data folder", "Path Not Found", "Data folder", "Ready to Install Test Patch", "Update Complete" },
				run.RunInProcess(PatchRun.Type("Sub"), PatchRun.Type(Path.Combine(run.Root, "Nowhere")), PatchRun.Click("OK"), PatchRun.Type(sData), PatchRun.Click("OK"), PatchRun.Click("OK")));

			// b.txt reached the folder built from both answers: Data, then Sub.
			Assert.Equal("new b", run.Text("Data/Sub/b.txt"));
		}

		[Fact]
		public void WelcomeCancelChangesNothing()
		{
			PatchRun run = Run("");

			// Cancel is pressed at the first dialog, so no stage starts and a.txt keeps its old
			// text.
			Assert.Equal(new[] { "Ready to Install Test Patch" }, run.RunInProcess(PatchRun.Click("Cancel")));

			Assert.Equal("old a", run.Text("App/a.txt"));
			Assert.DoesNotContain("STAGE STARTED: CHECKING_REQUIREMENTS", run.Log());
		}

		/// <summary>
		/// The installed Lib.dll is 1.5.0.0. A minimum of 1.8 makes it too old, a maximum of 1.2
		/// makes it too new, and the third case points it at a folder that does not exist. Each
		/// case must leave every file untouched while the process still exits with 0.
		/// </summary>
		[Theory]
		[InlineData("MinVersion=\"1.8.0.0\"", "At least one file is too old")]
		[InlineData("MaxVersion=\"1.2.0.0\"", "At least one file is too new")]
		[InlineData("MustExist=\"true\" TargetFolder=\"{Root}/Nowhere\"", "does not exist on the machine")]
		public void RequirementsRefuseTheUpdate(string sRequirement, string sMessage)
		{
			PatchRun run = Run(PatchRun.LocalFile("Lib.dll", sRequirement));
			byte[] oldLib = File.ReadAllBytes(Path.Combine(run.App, "Lib.dll"));

			Assert.Equal(0, run.Start("/S:AD"));

			Assert.Contains(sMessage, run.Log());
			Assert.Equal(oldLib, File.ReadAllBytes(Path.Combine(run.App, "Lib.dll")));
			Assert.Equal("old a", run.Text("App/a.txt"));
		}

		[Fact]
		public void AppliedPatchAsksAgainAndGoesOnWhenSilent()
		{
			// b.txt must exist and has no version: it takes no part in the version checks.
			PatchRun run = Run(PatchRun.LocalFile("b.txt", "MustExist=\"true\""));
			File.WriteAllText(Path.Combine(run.Source, "b.txt"), "new b");
			PatchRun.Installed(Path.Combine(run.App, "b.txt"), "old b");
			Assert.Equal(0, run.Start("/S:AD"));
			// Removes the first run's log so that Log() finds a single file for the second run.
			foreach (string sLog in Directory.GetFiles(run.PatchFolder, "Test Patch *.xml"))
				File.Delete(sLog);
			// a.txt again differs from its update and has a time a day back, still older than the
			// source's.
			File.WriteAllText(Path.Combine(run.App, "a.txt"), "changed");
			File.SetLastWriteTime(Path.Combine(run.App, "a.txt"), DateTime.Now.AddDays(-1));

			Assert.Equal(0, run.Start("/S:AD"));

			// The second run reports the earlier application but goes on when silent, so a.txt is
			// replaced again.
			Assert.Contains("This update has already been applied to Test Product", run.Succeeded());
			Assert.Equal("new a", run.Text("App/a.txt"));
		}

		[Fact]
		public void BannedProcessCancelsWhenSilentOrLogOnly()
		{
			// One running process is banned in both runs: the silent RETRY run and the in-process
			// LOG_ONLY run, which answers two error dialogs. Both runs must end cancelled.
			PatchRun silent = Run("", "", Banned("RETRY"));
			PatchRun logOnly = Run("", "", Banned("LOG_ONLY"));
			using (Process banned = StartBanned(silent))
			{
				Assert.Equal(0, silent.Start("/S:AD"));
				Assert.Equal(new[] { "Ready to Install Test Patch", "Update Error", "Update Error" },
					logOnly.RunInProcess(PatchRun.Click("OK"), PatchRun.Click("OK"), PatchRun.Click("No")));
				// The process is ended before the block disposes of it.
				banned.Kill();
				banned.WaitForExit();
			}

			foreach (PatchRun run in new[] { silent, logOnly })
			{
				Assert.Contains("Test Patch was cancelled.", run.Log());
				Assert.Equal("old a", run.Text("App/a.txt"));
			}
		}

		[Fact]
		public void BannedProcessDialogRetriesOrExits()
		{
			PatchRun exit = Run("", "", Banned("RETRY"));
			PatchRun retry = Run("", "", Banned("RETRY"));
			string sListed = null;
			using (Process banned = StartBanned(retry))
			{
				// "Test Patch" is the banned-process dialog, titled with the patch name. Exit asks
				// for confirmation and then leads to two error dialogs.
				Assert.Equal(new[] { "Ready to Install Test Patch", "Test Patch", "Exit Installation?", "Update Error", "Update Error" },
					exit.RunInProcess(PatchRun.Click("OK"), PatchRun.Click("Exit"), PatchRun.Click("Yes"), PatchRun.Click("OK"), PatchRun.Click("No")));

				// Reads the listed text before ending the process, then presses Retry so the new
				// check finds nothing running. Kill is called only while the process still runs.
				Action<Form> endThenRetry = delegate(Form form)
				{
					sListed = PatchRun.Controls(form).OfType<TextBox>().First().Text;
					if (!banned.HasExited)
						banned.Kill();
					banned.WaitForExit();
					PatchRun.Click("Retry")(form);
				};
				Assert.Equal(new[] { "Ready to Install Test Patch", "Test Patch", "Update Complete" },
					retry.RunInProcess(PatchRun.Click("OK"), endThenRetry, PatchRun.Click("OK")));
			}

			Assert.Contains("sparrowbanned: Banned is running.", sListed);
			Assert.Contains("Close Banned.", sListed);
			Assert.Equal("old a", exit.Text("App/a.txt"));
			Assert.Equal("new a", retry.Text("App/a.txt"));
		}

		[Fact]
		public void LockedTargetFileStopsTheUpdate()
		{
			// SilentMode on the Patch element makes the in-process run show no dialog. a.txt is
			// held exclusively and b.txt is open for reading, with the same content as its update.
			PatchRun run = Run(PatchRun.LocalFile("b.txt", ""), "SilentMode=\"AD\"");
			File.WriteAllText(Path.Combine(run.Source, "b.txt"), "b");
			PatchRun.Installed(Path.Combine(run.App, "b.txt"), "b");

			// b.txt, the same as its update, is open for reading elsewhere: it is still compared, and locked.
			using (File.Open(Path.Combine(run.App, "a.txt"), FileMode.Open, FileAccess.ReadWrite, FileShare.None))
			using (File.OpenRead(Path.Combine(run.App, "b.txt")))
				Assert.Empty(run.RunInProcess());

			string sLog = run.Log();
			Assert.Contains("The following file was locked: " + Path.Combine(run.App, "a.txt"), sLog);
			Assert.Contains("Update file is binarily identical to existing file.  No update required for: " + Path.Combine(run.App, "b.txt"), sLog);
			Assert.Equal("old a", run.Text("App/a.txt"));
			// No Backups folder shows the update stopped before anything was backed up.
			Assert.False(Directory.Exists(Path.Combine(run.PatchFolder, "Backups")));
		}

		[Fact]
		public void FailureAfterDeploymentRollsBackAndOffersTheLog()
		{
			PatchRun run = Run("", sProductXml: PatchRun.MissingExternalAction);
			byte[] oldLib = File.ReadAllBytes(Path.Combine(run.App, "Lib.dll"));

			// The external action fails after the files are deployed. After two error dialogs, Yes
			// accepts the offer of the log.
			Assert.Equal(new[] { "Ready to Install Test Patch", "Update Error", "Update Error" },
				run.RunInProcess(PatchRun.Click("OK"), PatchRun.Click("OK"), PatchRun.Click("Yes")));

			Assert.Equal("old a", run.Text("App/a.txt"));
			Assert.Equal(oldLib, File.ReadAllBytes(Path.Combine(run.App, "Lib.dll")));
			string sLog = run.Log();
			Assert.Contains("EXCEPTION: An error occurred while launching the external actions.", sLog);
			Assert.DoesNotContain("Missing launched successfully", sLog);
			Assert.Contains("STAGE STARTED: ROLLING_BACK", sLog);
			// Waits up to 50 × 100 ms, five seconds, for the log to be opened, which may happen
			// after the run returns.
			for (int i = 0; i < 50 && !File.Exists(run.StubLog); i++)
				Thread.Sleep(100);
			// The log is opened by a single "iexplore" call on the run's one XML log.
			Assert.Equal("iexplore " + Directory.GetFiles(run.PatchFolder, "Test Patch *.xml").Single() + "\n", File.ReadAllText(run.StubLog));
		}
	}
}
