/*
 * Reads and edits the shared product manifest XML, which lists suites by Name and Version and,
 * under each, Product elements with ProductName, Version and CurrentVersion attributes. Each
 * public method loads the file from the path StdLib gives and picks the suite matching both name
 * and version, then works on its products. The update methods save the whole document back to the
 * same path. Errors are rethrown as ApplicationException, so a missing manifest, whose path comes
 * back empty, surfaces as a load failure.
 */
using System;
using System.Text.RegularExpressions;
using System.Xml;

namespace Sage.Install.Sparrow.Libraries
{
	/// <summary>
	/// Summary description for ProductManifestWriter.
	/// </summary>
	class ProductManifestWriter
	{
		/// <summary>
		/// Case-insensitive membership test against a comma-separated list; entries are not
		/// trimmed, so a space after a comma prevents a match.
		/// </summary>
		private static bool IsAssociatedApplication(string sApplicationAbbreviation, string sAssociatedApplications)
		{
			try
			{
				bool bFound = false;

				foreach(string sAssociatedApplication in sAssociatedApplications.Split(','))
				{
					if(sAssociatedApplication.ToLower() == sApplicationAbbreviation.ToLower())
					{
						bFound = true;
						break;
					}
				}

				return bFound;
			}
			catch(Exception e)
			{
				throw new ApplicationException("Error in IsAssociatedApplication()", e);
			}
		}

		/// <summary>
		/// Returns true when the product is not installed in the suite at all. Otherwise it returns
		/// true only if the product's Version attribute contains sSubstring, so a Version of 12.0
		/// SP2 meets SP2. The manifest is loaded twice, once by IsApplicationInstalled and once
		/// here.
		/// </summary>
		public static bool DoesApplicationVersionMeetRequirements(string sSuiteName, string sSuiteVersion, string sApplicationAbbreviation, string sSubstring)
		{
			bool bFound = false;

			if(!IsApplicationInstalled(sSuiteName, sSuiteVersion, sApplicationAbbreviation))
			{
				//if the application is not installed, then there are no version requirements to meet
				return true;
			}

			try
			{

				XmlDocument xDoc = new XmlDocument();
				// With no resolver, external entities and DTDs referenced by the manifest are not
				// fetched.
				xDoc.XmlResolver = null;
				xDoc.Load(StdLib.GetProductManifestPath());
				
				XmlNodeList xml_Nodes = xDoc.SelectNodes("ProductManifest/Suites/Suite");

				if(null != xml_Nodes)
				{
					//suite containing product
					XmlNode xml_Node = null;
					XmlNode xml_SuiteNode = null;

					// The loop does not stop on a match, so if several suites share the name and
					// version the last one is used.
					for(int i=0; i < xml_Nodes.Count; i++)
					{
						xml_Node = xml_Nodes[i];
								
						if(null != xml_Node.Attributes["Version"] && null != xml_Node.Attributes["Version"].Value && xml_Node.Attributes["Version"].Value.Equals(sSuiteVersion) 
							&& null != xml_Node.Attributes["Name"] && null != xml_Node.Attributes["Name"].Value && xml_Node.Attributes["Name"].Value.Equals(sSuiteName))
						{
							xml_SuiteNode = xml_Node;
						}
					}

					if(null != xml_SuiteNode)
					{
						XmlNodeList products = xml_SuiteNode.SelectNodes("Products/Product");
						
						for(int nodecount = 0; nodecount < products.Count; nodecount++)
						{
							XmlNode productnode = products[nodecount];

							// Unlike IsAssociatedApplication, the product name comparison here is
							// exact and case-sensitive.
							if(null != productnode.Attributes["ProductName"] && null != productnode.Attributes["ProductName"].Value && productnode.Attributes["ProductName"].Value == sApplicationAbbreviation)
							{
								//found our product
								string sVersion = productnode.Attributes["Version"].Value;

								if(0 > sVersion.IndexOf(sSubstring))
								{
									//not bFound
									break;
								}
								else
								{
									bFound = true;
									break;
								}
							}
						}
					}
				}
				
				return bFound;
			}
			catch(Exception e)
			{
				throw new ApplicationException("Error in DoesApplicationVersionMeetRequirements()", e);
			}
		}


		/// <summary>
		/// Checks only that a product element with exactly this ProductName exists, ignoring its
		/// version; an unknown suite gives false.
		/// </summary>
		public static bool IsApplicationInstalled(string sSuiteName, string sSuiteVersion, string sApplicationAbbreviation)
		{
			bool bFound = false;

			try
			{

				XmlDocument xDoc = new XmlDocument();
				xDoc.XmlResolver = null;
				xDoc.Load(StdLib.GetProductManifestPath());
				
				XmlNodeList xml_Nodes = xDoc.SelectNodes("ProductManifest/Suites/Suite");

				if(null != xml_Nodes)
				{
					//suite containing product
					XmlNode xml_Node = null;
					XmlNode xml_SuiteNode = null;

					for(int i=0; i < xml_Nodes.Count; i++)
					{
						xml_Node = xml_Nodes[i];
								
						if(null != xml_Node.Attributes["Version"] && null != xml_Node.Attributes["Version"].Value && xml_Node.Attributes["Version"].Value.Equals(sSuiteVersion) 
							&& null != xml_Node.Attributes["Name"] && null != xml_Node.Attributes["Name"].Value && xml_Node.Attributes["Name"].Value.Equals(sSuiteName))
						{
							xml_SuiteNode = xml_Node;
						}
					}

					if(null != xml_SuiteNode)
					{
						XmlNodeList products = xml_SuiteNode.SelectNodes("Products/Product");
						
						for(int nodecount = 0; nodecount < products.Count; nodecount++)
						{
							XmlNode productnode = products[nodecount];

							if(null != productnode.Attributes["ProductName"] && null != productnode.Attributes["ProductName"].Value && productnode.Attributes["ProductName"].Value == sApplicationAbbreviation)
							{
								//found our product
								bFound = true;
								break;
							}
						}
					}
				}
				
				return bFound;
			}
			catch(Exception e)
			{
				throw new ApplicationException("Error in IsApplicationInstalled()", e);
			}
		}

		/// <summary>
		/// Rewrites the Version of every product in the suite whose name is in
		/// sAssociatedApplications, merging sProductVersion with the current value through
		/// GetVersionString. An empty suite name, suite version or product version makes it do
		/// nothing.
		/// </summary>
		public static void UpdateManifest(string sSuiteName, string sSuiteVersion, string sProductVersion, string sAssociatedApplications)
		{
			try
			{
				if(sSuiteName == "" || sSuiteVersion == "" || sProductVersion == "")
					return;

				XmlDocument xDoc = new XmlDocument();
				xDoc.XmlResolver = null;
				xDoc.Load(StdLib.GetProductManifestPath());

				XmlNodeList xml_Nodes = xDoc.SelectNodes("ProductManifest/Suites/Suite");

				if(null != xml_Nodes)
				{
					//suite containing product
					XmlNode xml_Node = null;
					XmlNode xml_SuiteNode = null;

					for(int i=0; i < xml_Nodes.Count; i++)
					{
						xml_Node = xml_Nodes[i];
								
						if(null != xml_Node.Attributes["Version"] && null != xml_Node.Attributes["Version"].Value && xml_Node.Attributes["Version"].Value.Equals(sSuiteVersion) 
							&& null != xml_Node.Attributes["Name"] && null != xml_Node.Attributes["Name"].Value && xml_Node.Attributes["Name"].Value.Equals(sSuiteName))
						{
							xml_SuiteNode = xml_Node;
						}
					}

					if(null != xml_SuiteNode)
					{
						XmlNodeList products = xml_SuiteNode.SelectNodes("Products/Product");
						
						for(int nodecount = 0; nodecount < products.Count; nodecount++)
						{
							xml_Node = products[nodecount];

							if(null != xml_Node.Attributes["ProductName"] && null != xml_Node.Attributes["ProductName"].Value && IsAssociatedApplication(xml_Node.Attributes["ProductName"].Value, sAssociatedApplications))
							{
								xml_Node.Attributes["Version"].Value = GetVersionString(sProductVersion, xml_Node.Attributes["Version"].Value);
							}
						}

						// Saved once after the loop, even if no product matched, as long as the
						// suite exists.
						xDoc.Save(StdLib.GetProductManifestPath());

					}
				}
			}
			catch(Exception e)
			{
				throw new ApplicationException(Sage.Install.Sparrow.Resources.Errors.ERROR_WRITING_MANIFESTTXT, e);
			}
		}
		
		/// <summary>
		/// Updates only the first product named exactly sProductName: its Version is merged as
		/// above and CurrentVersion is overwritten. Nothing is saved when the suite or product is
		/// not found, and any empty argument returns before the file is read.
		/// </summary>
		public static void UpdateManifest(string sSuiteName, string sSuiteVersion, string sProductName, string sVersion, string sCurrentVersion)
		{
			if(sSuiteName == "" || sSuiteVersion == "" || sProductName == "" || sVersion == "" || sCurrentVersion == "")
				return;
			
			try
			{
				XmlDocument xDoc = new XmlDocument();
				xDoc.XmlResolver = null;
				xDoc.Load(StdLib.GetProductManifestPath());

				XmlNodeList xml_Nodes = xDoc.SelectNodes("ProductManifest/Suites/Suite");

				if(null != xml_Nodes)
				{
					//suite containing product
					XmlNode xml_Node = null;
					XmlNode xml_SuiteNode = null;

					for(int i=0; i < xml_Nodes.Count; i++)
					{
						xml_Node = xml_Nodes[i];
								
						if(null != xml_Node.Attributes["Version"] && null != xml_Node.Attributes["Version"].Value && xml_Node.Attributes["Version"].Value.Equals(sSuiteVersion) 
							&& null != xml_Node.Attributes["Name"] && null != xml_Node.Attributes["Name"].Value && xml_Node.Attributes["Name"].Value.Equals(sSuiteName))
						{
							xml_SuiteNode = xml_Node;
						}
					}

					if(null != xml_SuiteNode)
					{
						XmlNodeList products = xml_SuiteNode.SelectNodes("Products/Product");
						
						if(null != products)
						{
							xml_Node = null;
							
							for(int nodecount = 0; nodecount < products.Count; nodecount++)
							{
								xml_Node = products[nodecount];

								if(null != xml_Node.Attributes["ProductName"] && null != xml_Node.Attributes["ProductName"].Value && xml_Node.Attributes["ProductName"].Value.Equals(sProductName))
								{
									xml_Node.Attributes["Version"].Value = GetVersionString(sVersion, xml_Node.Attributes["Version"].Value);
									// Both attributes must exist; a missing one raises an
									// exception that is rethrown as the manifest write error.
									xml_Node.Attributes["CurrentVersion"].Value = sCurrentVersion;
									xDoc.Save(StdLib.GetProductManifestPath());

									return;
								}
							}
						}
					}
				}
			}
			catch(Exception e)
			{
				throw new ApplicationException(Sage.Install.Sparrow.Resources.Errors.ERROR_WRITING_MANIFESTTXT, e);
			}
		}

		/// <summary>
		/// sInitial is either a plain version, returned unchanged, or colon-separated parts: a
		/// regular expression, a base version and a suffix. If the pattern matches sFound, the
		/// suffix is appended to sFound. If sFound contains neither the base nor the suffix, base
		/// plus suffix replaces it; otherwise sFound is kept. For example, ^12\.0:12.0:SP1 with
		/// found 12.0.3 gives 12.0.3SP1, and with found 11.5 gives 12.0SP1.
		/// </summary>
		private static string GetVersionString(string sInitial, string sFound)
		{
			string sVersion = "";

			try
			{
				string[] sArr = sInitial.Split(':');
			
				// With exactly two parts, any branch that reads the third part throws and the
				// catch returns sInitial unchanged; an invalid pattern ends the same way.
				if(1 < sArr.Length)
				{
					string sVer = sArr[0];
					Regex xRegEx = new Regex(sVer);
				
					if(xRegEx.IsMatch(sFound))
					{
						sVersion = sFound+ sArr[2];
					}
					else if(-1 == sFound.IndexOf(sArr[1]) && -1 == sFound.IndexOf(sArr[2]))
					{
						sVersion = sArr[1] + sArr[2];
					}
					else
					{
						sVersion = sFound;
					}
				}
				else
				{
					sVersion = sInitial;
				}
			}
			catch(Exception)
			{
				sVersion = sInitial;
			}

			return sVersion;
		}

	}
}
