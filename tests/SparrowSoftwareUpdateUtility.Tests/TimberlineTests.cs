/*
 * Tests drive the update utility end to end against a Timberline accounting-server setup built by
 * PatchRun. Each test builds its own run from Server(), writes a manifest, starts the utility
 * silently with /S:AD, and then checks the log, the exit code and the files, registry or stub log
 * left behind. Every start is expected to return 0, even when the patch is refused, so the outcome
 * is read from the log and the files. One test writes to an absolute path outside any run root and
 * restores that file afterwards.
 */
using System.IO;
using Xunit;

namespace Sage.Install.Sparrow.Tests
{
	/// <summary>Updates on a Timberline accounting server registered for the run.</summary>
	public class TimberlineTests
	{
		/// <summary>
		/// Each call returns a new run, so tests that need several machine setups call it once per
		/// setup. The source files hold "new a" and "new b", so a target's content shows whether
		/// the copy happened.
		/// </summary>
		private static PatchRun Server()
		{
			PatchRun run = new PatchRun();
			run.AccountingServer();
			File.WriteAllText(Path.Combine(run.Source, "a.txt"), "new a");
			File.WriteAllText(Path.Combine(run.Source, "b.txt"), "new b");
			return run;
		}

		/// <summary>
		/// The configuration list goes in the patch-level attributes, so the whole patch is
		/// refused, not just a.txt. The exit code stays 0 on refusal, which is why the log message
		/// and the absent App/a.txt are checked.
		/// </summary>
		private static void AssertRefused(PatchRun run, string sConfigurations)
		{
			run.Manifest(PatchRun.LocalFile("a.txt", ""), "AppliesToConfigurations=\"" + sConfigurations + "\"");
			Assert.Equal(0, run.Start("/S:AD"));
			Assert.Contains("Machine is not in a valid configuration.", run.Log());
			Assert.False(File.Exists(Path.Combine(run.App, "a.txt")));
		}

		[Fact]
		public void ConfigurationSelectsThePatchAndItsFiles()
		{
			// A plain server does not match a patch limited to full workstations.
			AssertRefused(Server(), "ACC_WORKSTATION_FULL");

			// A server without its system folder, a full workstation without its workstation folder.
			PatchRun noSystem = Server();
			Directory.Delete(Path.Combine(noSystem.Root, "TSO/System"));
			AssertRefused(noSystem, "ACC_SERVER");
			PatchRun client = Server();
			// Overwrites the 9.5 accounting install entry with InstallType CLIENT and ClientType
			// LOCAL, so the machine presents as a workstation.
			client.Registry(@"Software\Timberline\OfficeInstalls\Accounting\9.5", "InstallPath", client.Accounting, "InstallType", "CLIENT", "ClientType", "LOCAL");
			AssertRefused(client, "ACC_WORKSTATION_FULL");

			PatchRun run = Server();
			// File-level lists filter within an accepted patch. a.txt matches ACC_SERVER and
			// resolves [AccountingPath] to the Acc folder, while b.txt lists only ESTIMATING and
			// is skipped.
			run.Manifest(PatchRun.LocalFile("a.txt", "TargetFolder=\"[AccountingPath]\" AppliesToConfigurations=\"ACC_SERVER\"")
				+ PatchRun.LocalFile("b.txt", "AppliesToConfigurations=\"ESTIMATING\""), "AppliesToConfigurations=\"ACC_SERVER\"");
			Assert.Equal(0, run.Start("/S:AD"));
			run.Succeeded();
			Assert.Equal("new a", run.Text("Acc/a.txt"));
			Assert.False(File.Exists(Path.Combine(run.App, "b.txt")));

			// A patch for any machine deploys a file for this machine's configuration.
			PatchRun any = Server();
			// No patch-level configuration list is passed here, only the file-level one.
			any.Manifest(PatchRun.LocalFile("a.txt", "AppliesToConfigurations=\"ACC_SERVER\""));
			Assert.Equal(0, any.Start("/S:AD"));
			Assert.Equal("new a", any.Text("App/a.txt"));
		}

		[Fact]
		public void ProductManifestVersionsAreCheckedAndUpdated()
		{
			// This path is shared by the whole machine, not by the run. Its original content, or
			// its absence, is captured first so the finally block can restore it.
			string sPath = "/usr/share/Sage/ProductManifest.xml";
			string sOriginal = File.Exists(sPath) ? File.ReadAllText(sPath) : null;
			string sManifest = "<ProductManifest><Suites><Suite Name=\"Timberline Office\" Version=\"9.5\"><Products>"
				+ "<Product ProductName=\"TP\" Version=\"9.5.0\" CurrentVersion=\"1.0\" /><Product ProductName=\"AP\" Version=\"9.5.0\" CurrentVersion=\"1.0\" />"
				+ "</Products></Suite></Suites></ProductManifest>";
			// The string ends at "=", so each run appends the required release as a quoted value.
			string sAttributes = "SuiteName=\"Timberline Office\" SuiteVersion=\"9.5\" AssociatedApplications=\"AP\" PMProductVersionsMustContain=";
			Directory.CreateDirectory("/usr/share/Sage");
			try
			{
				File.WriteAllText(sPath, sManifest);
				PatchRun refused = Server();
				// A required 9.4 has no match in a suite whose products are 9.5.0. The run is
				// refused and the manifest file must stay byte-for-byte unchanged.
				refused.Manifest("", sAttributes + "\"9.4\"");
				Assert.Equal(0, refused.Start("/S:AD"));
				Assert.Contains("The required release was not found in the ProductManifest.xml.", refused.Log());
				Assert.Equal(sManifest, File.ReadAllText(sPath));

				PatchRun run = Server();
				run.Manifest("", sAttributes + "\"9.5\"");
				Assert.Equal(0, run.Start("/S:AD"));
				run.Succeeded();
				string sUpdated = File.ReadAllText(sPath);
				Assert.Contains("<Product ProductName=\"TP\" Version=\"9.5.1\" CurrentVersion=\"1.5.0.0\" />", sUpdated);
				Assert.Contains("<Product ProductName=\"AP\" Version=\"9.5.1\" CurrentVersion=\"1.0\" />", sUpdated);
				// The pre-patch manifest text is expected as a backup under the patch folder.
				Assert.Equal(sManifest, run.Text("Patch/Backups/ProductManifest.xml"));
			}
			finally
			{
				if (sOriginal == null)
					File.Delete(sPath);
				else
					File.WriteAllText(sPath, sOriginal);
			}
		}

		[Fact]
		public void RegistryActionsReadAndChangeTheRegistry()
		{
			PatchRun run = Server();
			string sData = Path.Combine(run.Root, "Data");
			Directory.CreateDirectory(sData);
			// DataFolder points at the new Data directory, and the value "Old" exists so its
			// deletion can be observed.
			run.Registry(@"Software\Example", "DataFolder", sData, "Old", "1");
			// The get_data action named DataDir supplies the [DataDir] token in a.txt's
			// TargetFolder. The second block creates a key, sets Patch to 9.5.1 and deletes Old.
			run.Manifest(PatchRun.LocalFile("a.txt", "TargetFolder=\"[DataDir]\""), "",
				"<RegistryActions><RegistryAction Name=\"DataDir\" Action=\"get_data\" BaseKey=\"HKEY_LOCAL_MACHINE\" SubKey=\"Software\\Example\" ValueName=\"DataFolder\" /></RegistryActions>",
				"<RegistryActions>"
				+ "<RegistryAction Name=\"New\" Action=\"create_key\" BaseKey=\"HKEY_LOCAL_MACHINE\" SubKey=\"Software\\Example\\New\" />"
				+ "<RegistryAction Name=\"Set\" Action=\"set_data\" BaseKey=\"HKEY_LOCAL_MACHINE\" SubKey=\"Software\\Example\" ValueName=\"Patch\" ValueData=\"9.5.1\" />"
				+ "<RegistryAction Name=\"Delete\" Action=\"delete_value\" BaseKey=\"HKEY_LOCAL_MACHINE\" SubKey=\"Software\\Example\" ValueName=\"Old\" />"
				+ "</RegistryActions>");

			Assert.Equal(0, run.Start("/S:AD"));

			run.Succeeded();
			Assert.Equal("new a", run.Text("Data/a.txt"));
			// The run's registry store uses lower-cased key names as folders under
			// Registry/LocalMachine.
			Assert.True(Directory.Exists(Path.Combine(run.Root, "Registry/LocalMachine/software/example/new")));
			string sValues = run.RegistryValues(@"Software\Example");
			Assert.Contains(">9.5.1</value>", sValues);
			Assert.DoesNotContain("\"Old\"", sValues);
		}

		[Fact]
		public void ManifestTxtGoesToTheTimberlineDocumentsFolder()
		{
			PatchRun run = Server();
			// With TSO/Documents present, the manifest text must land there and not in the patch
			// folder.
			Directory.CreateDirectory(Path.Combine(run.Root, "TSO/Documents"));
			run.Manifest("");

			Assert.Equal(0, run.Start("/S:AD"));

			Assert.Contains("Suite Build Version: 100", run.Text("TSO/Documents/Test Patch MANIFEST.txt"));
			Assert.False(File.Exists(Path.Combine(run.PatchFolder, "Test Patch MANIFEST.txt")));
		}

		[Fact]
		public void ExternalActionsRunForTheirConfiguration()
		{
			PatchRun run = Server();
			string sScript = Path.Combine(run.Root, "action.sh");
			// The script sleeps for a second before appending its arguments to the stub log. The
			// later read only sees the line if Wait="true" held the launcher until the script
			// finished.
			File.WriteAllText(sScript, "#!/bin/sh\nsleep 1\necho \"$@\" >> \"" + run.StubLog + "\"\n");
			// Without the execute bit, the shell script could not be launched.
			System.Diagnostics.Process.Start("chmod", "+x " + sScript).WaitForExit();
			run.Manifest("", "AppliesToConfigurations=\"ACC_SERVER\"", "", "<ExternalActions>"
				+ "<ExternalAction Name=\"Notes\" ActionType=\"LAUNCH_EXE\" File=\"" + sScript + "\" Flags=\"-x notes\" Wait=\"true\" AppliesToConfigurations=\"ACC_SERVER\" />"
				+ "<ExternalAction Name=\"Other\" ActionType=\"LAUNCH_EXE\" File=\"" + sScript + "\" Flags=\"other\" Wait=\"true\" AppliesToConfigurations=\"ESTIMATING\" />"
				+ "</ExternalActions>");

			Assert.Equal(0, run.Start("/S:AD"));

			Assert.Contains("Notes launched successfully", run.Succeeded());
			// Exactly one line is expected, so the ESTIMATING action must not run on a server.
			Assert.Equal("-x notes\n", File.ReadAllText(run.StubLog));
		}

		[Fact]
		public void ForceAppliesARefusedPatch()
		{
			PatchRun run = Server();
			run.Manifest(PatchRun.LocalFile("a.txt", "MinVersion=\"1.8.0.0\" TargetFolder=\"{App}\""));
			File.Copy(Path.Combine(run.App, "Lib.dll"), Path.Combine(run.App, "a.txt"));

			Assert.Equal(0, run.Start("/S:AD /F"));

			run.Succeeded();
			Assert.Equal("new a", run.Text("App/a.txt"));
		}

		[Theory]
		[InlineData("2", "en_can")]
		[InlineData("61", "en_aus")]
		public void CountryCodeOfTheScreenFileSelectsTheSource(string sCode, string sCountry)
		{
			PatchRun run = Server();
			// The installed screen file's first line carries the country code. For example, "61"
			// should make the log report en_aus.
			PatchRun.Installed(Path.Combine(run.Accounting, "XX.scr"), sCode + "\nSmith Co\n5\n1234\n");
			File.WriteAllText(Path.Combine(run.Source, "XX.scr"), sCode + "\n\n0\n0\n");
			Directory.CreateDirectory(Path.Combine(run.Source, sCountry));
			// a.txt has a copy in the country subfolder, which should win over the root "new a".
			File.WriteAllText(Path.Combine(run.Source, sCountry, "a.txt"), sCountry);
			// b.txt is country-specific but has no subfolder copy, so the root source "new b" is
			// expected.
			PatchRun.Installed(Path.Combine(run.App, "b.txt"), "old b");
			run.Manifest(PatchRun.LocalFile("XX.scr", "TargetFolder=\"[AccountingPath]\"") + PatchRun.LocalFile("a.txt", "IsCountrySpecific=\"true\"")
				+ PatchRun.LocalFile("b.txt", "IsCountrySpecific=\"true\""));

			Assert.Equal(0, run.Start("/S:AD"));

			Assert.Contains("Country Code is set to: " + sCountry, run.Succeeded());
			Assert.Equal(sCountry, run.Text("App/a.txt"));
			Assert.Equal("new b", run.Text("App/b.txt"));
		}

		[Fact]
		public void ScreenFileActivationIsCarriedToTheNewScreenFile()
		{
			PatchRun run = Server();
			// The installed file has code 0 and customer lines, and the new file has code 61 with
			// blank data. The expected result keeps 61 from the new file and lines two to four
			// from the installed one.
			PatchRun.Installed(Path.Combine(run.Accounting, "XX.scr"), "0\nSmith Co\n5\n1234\n");
			File.WriteAllText(Path.Combine(run.Source, "XX.scr"), "61\nnew\n0\n0\n");
			run.Manifest(PatchRun.LocalFile("XX.scr", "TargetFolder=\"[AccountingPath]\" Backup=\"true\""), "AppliesToConfigurations=\"ACC_SERVER\"");

			Assert.Equal(0, run.Start("/S:AD"));

			Assert.Contains("Transferring screen file information", run.Succeeded());
			Assert.Equal("61\nSmith Co\n5\n1234\n", run.Text("Acc/XX.scr"));
		}

		[Fact]
		public void DictionariesAreUpdatedThroughWininst()
		{
			PatchRun run = Server();
			PatchRun.Installed(Path.Combine(run.Accounting, "gl.dct"), "old dictionary");
			File.WriteAllText(Path.Combine(run.Source, "gl.dct"), "new dictionary");
			// BackupFolder is empty. The dictionary is expected to go through the Wininst folder
			// and the updater instead of a plain copy.
			run.Manifest(PatchRun.LocalFile("gl.dct", "TargetFolder=\"[AccountingPath]\" Backup=\"true\" BackupFolder=\"\""));

			Assert.Equal(0, run.Start("/S:AD"));

			string sLog = run.Succeeded();
			Assert.Contains("Copying original dictionary file to Wininst folder: gl.dct", sLog);
			Assert.Contains("Updating dictionary files.", sLog);
			Assert.True(File.Exists(Path.Combine(run.Root, "TSO/Shared/DictionaryUpdater.dll")));
			// No .dct file may be left in Wininst after the update.
			Assert.Empty(Directory.GetFiles(Path.Combine(run.Accounting, "Wininst"), "*.dct"));
			Assert.Equal("new dictionary", run.Text("Acc/gl.dct"));
		}

		[Fact]
		public void ComFilesArePassedToRegsvr32()
		{
			PatchRun run = Server();
			// ComRegister makes the run record a silent regsvr32.exe call with the file's full App
			// path in the stub log.
			run.Manifest(PatchRun.LocalFile("a.txt", "ComRegister=\"true\""));

			Assert.Equal(0, run.Start("/S:AD"));

			run.Succeeded();
			Assert.Equal("regsvr32.exe /s " + Path.Combine(run.App, "a.txt") + "\n", File.ReadAllText(run.StubLog));
		}
	}
}
