using System;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using System.IO;
using Sage.Install.Sparrow.Libraries;

namespace Sage.Install.Sparrow.CoreObjects
{
	public sealed class DialogManager
	{
		public DialogManager()
		{
		}

		/// <summary>
		/// Shows each custom dialog in order and registers the entered value as a variable. Returns
		/// false if any AddVariable call fails or an exception stops the loop; an exception skips
		/// the remaining dialogs.
		/// </summary>
		public static bool DisplayInputDialogs(Patch inPatch)
		{
			bool bResult = true;

			try
			{
				foreach(CustomDialog dlg in inPatch.CustomDialogs)
				{
					// Dialog types other than text and path input are skipped.
					switch(dlg.DialogType)
					{
						case DIALOG_TYPES.TEXT_INPUT:
							dlg.VariableValue = Interaction.InputBox(dlg.DialogText, dlg.Caption, dlg.VariableValue, -1, -1);
							bResult &= StrMan.AddVariable(dlg.VariableName, dlg.VariableValue);
							break;
						case DIALOG_TYPES.PATH_INPUT:
							string sPath;  
							while(true)
							{
								sPath = Interaction.InputBox(dlg.DialogText, dlg.Caption, dlg.VariableValue, -1, -1);
							
								//If the path must exist, then make sure it does before we continue.
								if(dlg.MustExist)
								{
									if(Directory.Exists(sPath) == false)
									{
										MessageBox.Show("The path \"" + sPath + "\" was not found and is necessary to complete this update.  Please try again.", "Path Not Found", MessageBoxButtons.OK );
										continue; 
									}
									else
									{
										break; 
									}
								}
								else //If the path doesn't need to exist, just check to see if it does and inform the user if it doesn't 
								{
									// When the path need not exist, an empty entry is accepted and
									// stored as FOLDER_NOT_FOUND instead of prompting again.
									if(sPath == "")
									{
										sPath = "FOLDER_NOT_FOUND";
										break; 
									}

									if(Directory.Exists(sPath) == false)
									{
										MessageBox.Show("The path \"" + sPath + "\" was not found.  Please try again.", "Path Not Found", MessageBoxButtons.OK );
										continue; 
									}
									else
									{
										break; 
									}
								}//else
							}//while
							dlg.VariableValue = sPath;  //The while loop above will only "break" once the entered value is acceptable, so it's ok to just set the var equal to it. 
							bResult &= StrMan.AddVariable(dlg.VariableName, dlg.VariableValue);
							break; 
					}
				}
			}
			catch(Exception)
			{
				bResult = false; 
			}
			return bResult; 
		}
	}
}
