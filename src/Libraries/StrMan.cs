using System;
using System.Text.RegularExpressions;


namespace Sage.Install.Sparrow.Libraries
{
    /// <summary>
    /// Process-wide table of "[Name]" to value substitutions, held in static state. It holds at
    /// most 100 entries, and the first value stored under a name stays unless SetVariable replaces
    /// it.
    /// </summary>
    public sealed class StrMan
    {
        /// <summary>
        /// Index of the last used row. -1 means empty, so the count is nVarMax + 1.
        /// </summary>
        private static int nVarMax = -1;
        private static string[,] sVariables = new string[100, 2];//1st dim is length of each array. values are variable name and content.

        /// <summary>
        /// Runs once, on the first use of StrMan. Built-in paths go in first, then every public
        /// property of tsRegistryAnalyzer under its own name in brackets, so renaming a property
        /// renames its variable. AddVariable refuses duplicates, so no later AddVariable can
        /// replace these.
        /// </summary>
        static StrMan()
        {
            AddVariable("[ExecutingAssemblyPath]", StdLib.ExecutingAssemblyPath());
            AddVariable("[CommonProgramFiles]", StdLib.CommonProgramFilesPath());
            AddVariable("[WindowsPath]", StdLib.WindowsPath());

            //from new code in Analyzer
            string sInternal;
            string s;
            tsRegistryAnalyzer obj = new tsRegistryAnalyzer();
            Type objType = obj.GetType();
            System.Reflection.PropertyInfo[] properties = objType.GetProperties();
            foreach (System.Reflection.PropertyInfo property in properties)
            {
                //These variables (declared here, not loop) are just in case of an exception, they will have a known value.
                sInternal = "";
                s = "";
                //The property.GetValue method that lets us set these variables
                //will often throw an exception, or return something we're
                //not interested in, so we try a load of stuff.
                try
                {
                    sInternal = property.Name;//Create name for variable that we will fill with \ or value of the property.
                    // A null property value throws on ToString. Properties with no registry value,
                    // such as a missing AccountingVersion, are therefore not added and later
                    // expand to "".
                    s = property.GetValue(obj, null).ToString();//If this throws an exception, s will not be assigned anything (caught and doesn't add variable)

                    // Initialized is a flag rather than a path or version, and is kept out of the
                    // table.
                    if (sInternal != "Initialized")
                    {
                        AddVariable("[" + sInternal + "]", s);
                    }
                }
                catch (Exception)
                {
                    //do nothing with exception.
                }
            }//closes foreach prop of analyzer

        }//end of static constructor

        public static string ExpVar(string sInputString)
        {
            return ExpandVariables(sInputString);
        }
        /// <summary>
        /// Each bracketed token in the input is replaced by its value, and unknown tokens become
        /// "". Example: with [WindowsPath] = "C:\Windows\", "[WindowsPath]system32" gives
        /// "C:\Windows\system32". Tokens are taken from the input only, so a bracketed name that
        /// appears only inside a substituted value is left as it is.
        /// </summary>
        public static string ExpandVariables(string sInputString)
        {
            string s = sInputString;
            try
            {
                string sVarContent;

                // Brackets cannot nest: in "[a[b]]" only "[b]" matches.
                Regex r = new Regex(@"\[[^\[\]]+\]", RegexOptions.Singleline);
                foreach (object obj in r.Matches(sInputString))
                {
                    sVarContent = GetVariable(obj.ToString());

                    s = Replace(s, obj.ToString(), sVarContent);
                }
            }
            catch
            {
                s = sInputString;
            }

            return s;
        }

        /// <summary>
        /// Returns false when the table is full or the name already exists; an existing value is
        /// never overwritten here. Lookups only find names that start with "[" and end with "]".
        /// </summary>
        public static bool AddVariable(string sVariableName, string sVariableValue) //Returns True on Success
        {
            bool b = false;
            // nVarMax + 1 is the current count, so the hundredth add is the last one accepted.
            if (nVarMax + 1 < StrMan.sVariables.GetLength(0)) // Max size of variable list
            {
                if (!StrMan.DoesVariableExist(sVariableName))
                {
                    StrMan.sVariables[(nVarMax = nVarMax + 1), 0] = sVariableName;
                    StrMan.sVariables[nVarMax, 1] = sVariableValue;
                    b = true;
                }
            }
            return b;
        }

        public static string GetVariable(string sVariableName)
        {
            string s = "";
            try
            {
                int nIdx;
                if (0 <= (nIdx = GetVariableIndex(sVariableName)))
                {
                    s = StrMan.sVariables[nIdx, 1];
                }
            }
            catch (Exception)
            {
            }
            return s;
        }

        /// <summary>
        /// Overwrites an existing entry, otherwise adds one. Returns false only when the name is
        /// absent and the table is full.
        /// </summary>
        public static bool SetVariable(string sVariableName, string sVariableValue)
        {
            bool b = false;
            try
            {
                int nIdx;
                if (0 <= (nIdx = GetVariableIndex(sVariableName)))
                {  // variable exists
                    StrMan.sVariables[nIdx, 1] = sVariableValue; // so set it
                    b = true;
                }
                else
                {    // doesn't exist so add it
                    b = StrMan.AddVariable(sVariableName, sVariableValue);
                }
            }
            catch (Exception)
            {
            }
            return b;
        }

        public static bool DoesVariableExist(string sVariableName)
        {
            bool b = false;
            try
            {
                if (0 <= GetVariableIndex(sVariableName))
                {
                    b = true;
                }
            }
            catch (Exception)
            {
            }
            return b;
        }

        /// <summary>
        /// Exact, case-sensitive linear scan. An empty or null name throws inside the try and
        /// yields -1.
        /// </summary>
        private static int GetVariableIndex(string sVariableName)
        {
            int nRetval = -1;
            try
            {
                if (sVariableName.Substring(0, 1) == "[" && sVariableName.Substring(sVariableName.Length - 1, 1) == "]")
                {   // check if variable has proper format, begin and end with [ ]
                    for (int i = 0; i <= StrMan.nVarMax; i++)
                    {
                        if (sVariableName == StrMan.sVariables[i, 0])
                        {
                            nRetval = i;
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                nRetval = -1;
            }

            return nRetval;
        }

        /// <summary>
        /// Replaces every occurrence, left to right, without rescanning inserted text. Example:
        /// ("a[X]b[X]", "[X]", "1") gives "a1b1". With no occurrence the original comes back.
        /// </summary>
        public static string Replace(string sOriginalString, string sSubString, string sReplacement)
        {
            try
            {
                string sRetVal = "";

                for (int i = sOriginalString.IndexOf(sSubString); i != -1; i = sOriginalString.IndexOf(sSubString))
                {
                    sRetVal = sRetVal //Last occurence removed at end of each loop
                              + sOriginalString.Substring(0, i) //Up to occurence of substring
                              + sReplacement; //Replace occurence of substring
                    // Find next occurence from end of occurence of substring
                    sOriginalString = sOriginalString.Substring(i + sSubString.Length);
                }
                if (sOriginalString.Length > 0)//if there are characters left
                {
                    sRetVal += sOriginalString; //Add them back before returning.
                }
                return sRetVal;
            }
            catch
            {
                return sOriginalString;
            }
        }

        /// <summary>
        /// Reads the shared static table even though it is an instance property. The setter
        /// discards its value.
        /// </summary>
        public int VariableCount
        {
            get { return StrMan.nVarMax + 1; }
            set { }
        }
    }
}
