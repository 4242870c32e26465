/*
 * Decides whether this machine matches any of a comma-separated list of configuration names.
 * IsMachineInAValidConfiguration uses reflection to find the public methods whose names start with
 * tc. It keeps those whose remaining name appears in the list and invokes them until one returns
 * true. The tc tests consult tsRegistryAnalyzer, and any exception in a test or in the search
 * counts as not found.
 */
using System;
using System.Reflection;

namespace Sage.Install.Sparrow.Libraries
{
	/// <summary>
	/// Summary description for MachineConfigurationAnalyzer.
	/// </summary>
	public class MachineConfigurationAnalyzer
	{
		public MachineConfigurationAnalyzer()
		{
			AppliesToConfigurations = "";
		}

		/// <summary>
		/// Also stores the list in a static field shared by all instances, which later calls
		/// compare against; the parameterless constructor leaves that field untouched.
		/// </summary>
		public MachineConfigurationAnalyzer(string sAppliesToConfigurations)
		{
			_sAppliesToConfigurations_PatchLevelCheck = sAppliesToConfigurations;

			AppliesToConfigurations = sAppliesToConfigurations;
		}

		private static string _sAppliesToConfigurations_PatchLevelCheck = "";
		private string _sAppliesToConfigurations = "";

		/// <summary>
		/// Replaces the instance's list before testing, so later calls without an argument reuse
		/// it.
		/// </summary>
		public bool IsMachineInAValidConfiguration(string sAppliesToConfigurations)
		{
			AppliesToConfigurations = sAppliesToConfigurations;
			return this.IsMachineInAValidConfiguration();
		}

		public bool IsMachineInAValidConfiguration()
		{
			bool bFound = false;

			try
			{
				Type myType = this.GetType();
				MethodInfo [] myMethods = myType.GetMethods();

				// An empty list matches every machine without running any test.
				if(_sAppliesToConfigurations == "")
				{
					bFound = true;
				}
				else if(_sAppliesToConfigurations_PatchLevelCheck == "" || -1 != _sAppliesToConfigurations_PatchLevelCheck.IndexOf(_sAppliesToConfigurations))
				{
					object[] myParams = new object[0];

					foreach (MethodInfo myMethod in myMethods)
					{
						// Computed for every public method, inherited ones included; only names
						// starting with tc are used.
						string sName = myMethod.Name.Substring(2, myMethod.Name.Length - 2);

						if(myMethod.Name.StartsWith("tc") && this.IsMachineInConfiguration(sName))
						{
							myParams = new object[0];
							// Tests run in the order GetMethods returns them, and the loop stops
							// at the first true.
							bFound = bFound || (bool)myMethod.Invoke(this, myParams);

							if(bFound)
								break;
						}
					}
				}
			}
			catch
			{
				//do nothing
			}

			return bFound;
		}

		/// <summary>
		/// Matching is case-insensitive but spaces are kept. For the list "acc_server, estimating",
		/// ACC_SERVER matches while ESTIMATING does not, since the second entry is " estimating".
		/// </summary>
		private bool IsMachineInConfiguration(string sConfiguration)
		{
			bool bFound = false;

			try
			{
				if(_sAppliesToConfigurations == "")
				{
					bFound = true;
				}
				else
				{
					//loop through all configurations to see if it is included
					foreach(string configuration in _sAppliesToConfigurations.Split(','))
					{
						if(sConfiguration.ToLower() == configuration.ToLower())
						{
							//found the configuration that the package applies to
							bFound = true;
							break;
						}
					}
				}
			}
			catch
			{
				//don't do anything, just don't let an exception happen here
			}

			return bFound;
		}


		public string	AppliesToConfigurations
		{
			get
			{
				return _sAppliesToConfigurations;
			}

			set
			{
				_sAppliesToConfigurations = value;
			}
		}

		#region Machine Tests
		/// <summary>
		/// Each test builds its own tsRegistryAnalyzer and reports false if reading it throws.
		/// </summary>
		public bool tcACC_SERVER()
		{
			bool bFound = false;
			
			try
			{
				tsRegistryAnalyzer myReg = new tsRegistryAnalyzer();
				
				if(myReg.IsAccountingInstalled && myReg.IsServer)
				{
					bFound = true;
				}
			}
			catch
			{
				//do nothing
			}

			return bFound;
		}

		public bool tcACC_WORKSTATION_PARTIAL()
		{
			bool bFound = false;
			
			try
			{
				tsRegistryAnalyzer myReg = new tsRegistryAnalyzer();
				
				if(myReg.IsAccountingInstalled && myReg.IsWorkstationPartial)
				{
					bFound = true;
				}
			}
			catch
			{
				//do nothing
			}

			return bFound;
		}

		public bool tcACC_WORKSTATION_FULL()
		{
			bool bFound = false;
			
			try
			{
				tsRegistryAnalyzer myReg = new tsRegistryAnalyzer();
				
				if(myReg.IsAccountingInstalled && myReg.IsWorkstationFull)
				{
					bFound = true;
				}
			}
			catch
			{
				//do nothing
			}

			return bFound;
		}

		public bool tcESTIMATING()
		{
			bool bFound = false;
			
			try
			{
				tsRegistryAnalyzer myReg = new tsRegistryAnalyzer();
				
				bFound = myReg.IsEstimatingInstalled;
			}
			catch
			{
				//do nothing
			}

			return bFound;
		}

		public bool tcDOCUMENTMANAGEMENT()
		{
			bool bFound = false;
		
			return bFound;
		}

		public bool tcRESIDENTIALMANGEMENT()
		{
			bool bFound = false;
		
			return bFound;
		}


		public bool tcNEWPORT()
		{
			bool bFound = false;
		
			return bFound;
		}

		#endregion
	}
}
