// Stand-in for the framework's System.EnterpriseServices.Internal.Publish, which Mono does not implement.
// There is no GAC or COM+ catalogue here: each call appends what it was asked, with the assembly's path,
// to $STUB_LOG (default ./stubs.log), as the other stand-ins do.
// Mono loads this assembly from beside the exe in place of its own.
using System;
using System.IO;

namespace System.EnterpriseServices.Internal
{
	/// <summary>
	/// Installs assemblies in the GAC and registers them with COM+ (Publish, the two members the utility calls).
	/// </summary>
	public class Publish
	{
		public Publish()
		{
		}

		/// <summary>
		/// Installs the assembly in the global assembly cache.
		/// </summary>
		public void GacInstall(string AssemblyPath)
		{
			// Only logs the call; the framework's Publish installs the assembly in the GAC.
			Append("GacInstall " + AssemblyPath);
		}

		/// <summary>
		/// Registers the assembly's serviced components in the COM+ catalogue.
		/// </summary>
		public void RegisterAssembly(string AssemblyPath)
		{
			Append("RegisterAssembly " + AssemblyPath);
		}

		private static void Append(string sLine)
		{
			File.AppendAllText(Environment.GetEnvironmentVariable("STUB_LOG") ?? "stubs.log", sLine + "\n");
		}
	}
}
