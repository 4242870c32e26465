// Stand-in for the framework's System.ServiceProcess (the Windows Service Control Manager), which Mono
// does not implement. It holds only what the utility's Service class calls. The services are plain files
// in the folder named by $STUB_SERVICES: one file a service, named by the service's name, holding its
// status word (Running or Stopped). With no variable or no folder there are no services.
// Mono loads this assembly from beside the exe in place of its own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace System.ServiceProcess
{
	/// <summary>
	/// The states of a service that the utility asks for (the framework's values: the exe holds them).
	/// </summary>
	public enum ServiceControllerStatus
	{
		Stopped = 1,
		Running = 4
	}

	/// <summary>
	/// Thrown when a service does not reach a status in time.
	/// </summary>
	public class TimeoutException : SystemException
	{
		public TimeoutException()
			: base("The operation has timed out.")
		{
		}
	}

	/// <summary>
	/// A service of $STUB_SERVICES: reads and writes its status file.
	/// </summary>
	public class ServiceController
	{
		private readonly string sFile;
		private ServiceControllerStatus status;

		private ServiceController(string sFile)
		{
			this.sFile = sFile;
			Refresh();
		}

		/// <summary>
		/// The services of $STUB_SERVICES.
		/// </summary>
		public static ServiceController[] GetServices()
		{
			string sFolder = Environment.GetEnvironmentVariable("STUB_SERVICES");
			List<ServiceController> services = new List<ServiceController>();

			if (!String.IsNullOrEmpty(sFolder) && Directory.Exists(sFolder))
			{
				foreach (string sFile in Directory.GetFiles(sFolder))
				{
					services.Add(new ServiceController(sFile));
				}
			}
			return services.ToArray();
		}

		public string DisplayName
		{
			get { return Path.GetFileName(sFile); }
		}

		/// <summary>
		/// The status read by the last Refresh().
		/// </summary>
		public ServiceControllerStatus Status
		{
			get { return status; }
		}

		/// <summary>
		/// Reads the status from the service's file.
		/// </summary>
		public void Refresh()
		{
			status = (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), File.ReadAllText(sFile).Trim());
		}

		public void Stop()
		{
			SetStatus(ServiceControllerStatus.Stopped);
		}

		public void Start()
		{
			SetStatus(ServiceControllerStatus.Running);
		}

		/// <summary>
		/// Waits until the service's file holds the status, or throws TimeoutException.
		/// </summary>
		public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
		{
			DateTime end = DateTime.UtcNow + timeout;
			Refresh();
			while (status != desiredStatus)
			{
				if (DateTime.UtcNow >= end)
					throw new TimeoutException();
				Thread.Sleep(250);
				Refresh();
			}
		}

		private void SetStatus(ServiceControllerStatus newStatus)
		{
			File.WriteAllText(sFile, newStatus.ToString() + "\n");
		}
	}
}
