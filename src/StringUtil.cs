using System;
using System.Text;
using Microsoft.Win32;


namespace sldtoolboxdata
{
    static class StringUtil
    {
        /// <summary>
        ///  Make a string uppercase
        /// </summary>
        /// <param name="sInput">string to modify</param>
        /// <returns>string uppercase</returns>
        static public string MakeUpper(string sInput)
        {
            string retString = "";
            if (null != sInput)
            {
                retString = sInput.ToUpper();
            }
            return retString;
        }
        /// <summary>
        /// Get the directory from input path
        /// </summary>
        /// <param name="sPathInput">C:\OneDir\AnotherDir\AFile.ext</param>
        /// <returns>return the path C:\OneDir\AnotherDir from it</returns>
        static public string GetDirectory(string sPathInput)
        {
            int nLastIndex = -1;
            // Only backslash counts as a separator. "C:\A\f.x" gives "C:\A", while "C:/A/f.x"
            // gives "" because no backslash is found.
            for (int i = sPathInput.Length - 1; i >= 0; i--)
            {
                if (sPathInput[i] == '\\')
                {
                    nLastIndex = i;
                    break;
                }
            }

            string sDirectory = "";
            if (nLastIndex != -1)
                sDirectory = sPathInput.Substring(0, nLastIndex);

            return sDirectory;
        }
        static public bool FindOneOf(string sInput, string sCharsToFind)
        {
            foreach (char ch in sInput)
            {
                foreach (char chRestrict in sCharsToFind)
                {
                    if (ch == chRestrict)
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// If the character is absent, the whole input is returned.
        /// </summary>
        static public string LeftOf(string sInput, char cCharToFind)
        {
            string sRetVal = "";
            foreach (char ch in sInput)
            {
                if (ch == cCharToFind)
                    break;
                else
                    sRetVal += ch;
            }
            return sRetVal;
        }
        /// <summary>
        /// If the character is absent, the result is empty; only text after the first occurrence is
        /// kept.
        /// </summary>
        static public string RightOf(string sInput, char cCharToFind)
        {
            string sRetVal = "";
            bool bCopying = false;
            foreach (char ch in sInput)
            {
                if (false == bCopying)
                {
                    if (ch == cCharToFind)
                        bCopying = true;
                }
                else
                    sRetVal += ch;
            }
            return sRetVal;
        }

        static public string RemoveSequentialSlashes(string sPathInput)
        {
            string sRetVal = "";
            int nLen = sPathInput.Length;
            for (int i = 0; i < nLen; i++)
            {
                // Skipping index 0 means a leading slash is always copied as is. Only later runs
                // collapse, to their first character: "a\\/b" gives "a\b".
                if (i > 0)
                {
                    if (sPathInput[i] == '\\' || sPathInput[i] == '/')
                    {
                        // only add the first char to output
                        sRetVal += sPathInput[i];
                        // then move to the last relevant slash
                        for (; i < nLen; i++)
                        {
                            if (i + 1 >= nLen)
                                break;
                            if (sPathInput[i + 1] != '\\' && sPathInput[i + 1] != '/')
                                break;
                        }
                        continue;
                    }
                }
                sRetVal += sPathInput[i];
            }
            return sRetVal;
        }

        /// <summary>
        /// Split a path into directory, file name and extension
        /// </summary>
        /// <param name="path">the path to split</param>
        /// <param name="dir">directory, with trailing separator</param>
        /// <param name="name">file name without extension</param>
        /// <param name="ext">extension, with leading dot</param>
        static public void SplitPath(string path, out string dir, out string name, out string ext)
        {
            int i = path.Length;
            int last_dot = -1;

            // Scans from the end, stopping after the last separator, so i becomes the directory
            // length. Only dots after that separator are seen. last_dot holds the 1-based position
            // of the rightmost such dot, the first one met.
            while (i > 0)
            {
                char c = path[i - 1];

                // we need to use later
                if (c == '.' && last_dot == -1)
                    last_dot = i;

                // player backwards until we find something as we should find ...
                if (c == '\\' || c == '/' || c == ':')
                    break;

                i--;
            }

            // we have a match, get substrings ...
            dir = path.Substring(0, i);

            // extension is a special case ... it might be missing
            if (last_dot > 0)
            {
                // For "C:\d\a.b.c", i is 5 and last_dot is 9, so ext is ".c" and name is "a.b". A
                // name such as ".cfg" gives an empty name.
                ext = path.Substring(last_dot - 1);

                // shrink full name arrording to dir len and extension len

                int off = last_dot - i - 1;
                if (off > 0)
                    name = path.Substring(i, off);
                else
                    name = "";
            }
            else
            {
                ext = "";
                // shrink full name arrording to dir len and extension len
                name = path.Substring(i);
            }
        }

        /// <summary>
        /// Format the supplied string 
        /// </summary>
        /// <param name="sDialogSettings">the string to format</param>
        /// <param name="bConvertToReadable">convert for readability if true, for 
        /// database if false</param>
        /// <returns>formatted string</returns>
        public static string FormatGridValueSettings(string sDialogSettings, bool bConvertToReadable)
        {
            string sFormattedSettings = sDialogSettings;
            if (bConvertToReadable)
            {
                sFormattedSettings = sFormattedSettings.Replace(
                  '\u001E', '^');
            }
            else
            {
                sFormattedSettings = sFormattedSettings.Replace(
                  '^', '\u001E');
            }

            // Converting to the database form turns the part-number markers back as well, as the
            // readable direction converts them.
            if (!bConvertToReadable)
                return FormatPartNumSettings(sFormattedSettings, false);

            return FormatPartNumSettings(sFormattedSettings, bConvertToReadable);
        }

        /// <summary>
        /// Format the supplied string 
        /// </summary>
        /// <param name="sPartNumSettings">the string to format</param>
        /// <param name="bConvertToReadable">convert for readability if true, for 
        /// database if false</param>
        /// <returns>formatted string</returns>
        public static string FormatPartNumSettings(string sPartNumSettings, bool bConvertToReadable)
        {
            string sFormattedSettings = sPartNumSettings;
            StringBuilder sbOpenChar = new StringBuilder(10);
            sbOpenChar.Append('\u001C');
            string sOpenChar = sbOpenChar.ToString();
            sbOpenChar.Length = 0;
            sbOpenChar.Append('\u001D');
            string sCloseChar = sbOpenChar.ToString();

            if (bConvertToReadable)
            {
                // The order between the two lines does not matter, because each swaps a single
                // control character for its own marker text.
                sFormattedSettings = sFormattedSettings.Replace(sOpenChar, "<``");
                sFormattedSettings = sFormattedSettings.Replace(sCloseChar, "``>");
            }
            else
            {
                sFormattedSettings = sFormattedSettings.Replace("<``", sOpenChar);
                sFormattedSettings = sFormattedSettings.Replace("``>", sCloseChar);
            }

            return sFormattedSettings;
        }
        /// <summary>
        /// Replace single quote with double single quote, for MS SQLServer
        /// </summary>
        /// <param name="sInput">string to escape</param>
        /// <returns>escaped string</returns>
        public static string FormatForSQL(string sInput)
        {
            return sInput.Replace("'", "''");
        }

        /// <summary>
        /// Decorate a field name with brackets, e.g., [CONF_NAME], to avoid out of range artibrary values
        /// Look for leading val e.g., val[1] or val[Plate Material] and return as is
        /// because output like [val[1]] causes: [val[1]] is not a recognized identifier
        /// </summary>
        /// <param name="sInput">field name</param>
        /// <returns>decorated field name</returns>
        public static string FormatFieldName(string sInput)
        {
            sInput = sInput.Trim();
            // The match ignores case; a name such as "Value" or "Valve Size" gets brackets.
            if (System.Text.RegularExpressions.Regex.IsMatch(sInput, @"^val\s*[(\[]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                return sInput;
            }
            return "[" + sInput + "]";
        }
        public static string ValidateFilename(string sFilename, char cReplaceInvalidCharsWithThis)
        {
            string tempStr = sFilename;
            char[] invalidchars = { '@', '\\', '/', ':', '*', '?', '"', '<', '>', '|', '\0' };
            // The loop stops at the trailing '\0' entry, which ends the list and is never replaced
            // itself. A new character must be added before it.
            for (int k = 0; invalidchars[k] != 0; k++)
            {
                tempStr = tempStr.Replace(invalidchars[k], cReplaceInvalidCharsWithThis);
            }
            return tempStr;
        }
    }
}
