/*
 * Orders DataRow objects by one or more columns, for any API that takes an IComparer<DataRow>. The
 * constructor splits a comma-separated list of column names, and Compare walks those columns in
 * order, returning at the first one whose values differ. A pair of cell values is compared as
 * numbers when both yield one through iExtractNumberFromString; otherwise the two strings are
 * compared as text. That method sends text containing '#' to a fixed lookup table, text containing
 * '/' but no '(' to a whole-and-fraction parser, and anything else to its first run of digits and
 * dots.
 */
using System;
using System.Linq;
using System.Data;
using System.Windows;
using sldtoolboxdata;

using System.Collections.Generic;


namespace sldtoolboxdata
{
    public class DataRowSorter : IComparer<DataRow>
    {
        /// <summary>
        /// Column names in comparison order; stays null for an empty argument, which makes every
        /// pair compare equal.
        /// </summary>
        private List<string> iSortFields;

        public DataRowSorter(string sSortFields)
        {
            if (sSortFields.Contains(","))
            {
                // Names are split on commas but not trimmed, so "Size, Weight" yields "Size" and "
                // Weight". The argument must not be null.
                foreach (string sItem in sSortFields.Split(','))
                {
                    if (iSortFields == null)
                    {
                        iSortFields = new List<string>();
                    }

                    iSortFields.Add(sItem);
                }
            }
            else if (!string.IsNullOrEmpty(sSortFields))
            {
                iSortFields = new List<string>();
                iSortFields.Add(sSortFields);
            }

        }

        /// <summary>
        /// Returns -1 or 1 from a numeric comparison, or the String.CompareTo result from a text
        /// comparison, at the first column that differs; tied columns fall through to the next.
        /// </summary>
        public int Compare(DataRow x, DataRow y)
        {
            int nFinal = 0;
            try
            {

                if (iSortFields != null)
                {
                    foreach (string sSortField in iSortFields)
                    {
                        string sX = x[sSortField].ToString();
                        string sY = y[sSortField].ToString();

                        double nX = 0;
                        double nY = 0;

                        // Both sides must parse: "10" against "9" gives 1 numerically, whereas
                        // "10" against "abc" falls back to text order.
                        if (iExtractNumberFromString(sX, ref nX) && iExtractNumberFromString(sY, ref nY))
                        {
                            if (nX < nY)
                            {
                                return -1;
                            }
                            else if (nX == nY)
                            {
                                nFinal = 0;
                            }
                            else
                            {
                                return 1;
                            }

                        }
                        else
                        {

                            // String.CompareTo uses the current culture's rules, so as text "10"
                            // sorts before "9".
                            nFinal = sX.CompareTo(sY);
                            if (nFinal != 0)
                            {
                                return nFinal;
                            }
                        }
                    }
                }

            }
            catch(Exception ex)
            {

            }
            
            

            // Reaching here means no column decided the order, or a step threw, such as a column
            // name the row lacks; nFinal is 0 in either case.
            return nFinal;
        }

        /// <summary>
        /// Sums an optional whole part before a '-' and a numerator/denominator after it: "1-1/2"
        /// gives 1 + 0.5 = 1.5 and "3/4" gives 0.75. A part that fails to parse returns false.
        /// </summary>
        private bool iExtractNumberFromFractionString(string sInput, ref double nValue)
        {
            nValue = 0;
            try {
            if (sInput.Contains("-"))
            {
                // A '-' after the slash is treated as trailing text and cut off: "3/4-x" becomes
                // "3/4".
                if (sInput.LastIndexOf('-') > sInput.IndexOf('/'))
                {
                    sInput = sInput.Substring(0, sInput.LastIndexOf('-'));
                }
            }
            if (sInput.Contains("-"))
            {
                double nWholeNumber = 0;
                if (!Double.TryParse(sInput.Substring(0, sInput.IndexOf('-')), out nWholeNumber)) {
                    return false;
                }

                nValue = nValue + (double)nWholeNumber;
                sInput = sInput.Substring(sInput.IndexOf('-') + 1);

            }

            int nPos = sInput.IndexOf('/');

            // The slash needs text on both sides, so "/2" and "1/" return false.
            if (nPos > 0 && nPos < sInput.Length -1)
            {
                string sNum = sInput.Substring(0, sInput.IndexOf('/'));
                string sDenom = sInput.Substring(sInput.IndexOf('/') + 1);
                    double nNum = 0;
                    double nDenom = 0;
                    if (Double.TryParse(sNum, out nNum) && Double.TryParse(sDenom, out nDenom))
                    {
                        double nFrac = nNum / nDenom;
                        nValue = nValue + nFrac;
                        return true;
                    }

                }

            }
            catch (Exception x)
            {

            }
            return false;
        }

        /// <summary>
        /// Takes the first run of digits and looks it up as a string in a fixed table, so leading
        /// zeros matter: "#00" gives 0.047 and "#0" gives 0.060. Runs not in the table, such as "7"
        /// or "14", return false and send the pair to text comparison.
        /// </summary>
        private bool iExtractNumberFromPoundString(string sInput, ref double nValue)
        {
            string sLevel = string.Empty;
            bool bStart = false;
            foreach (char cChar in sInput)
            {
                if (char.IsDigit(cChar))
                {
                    bStart = true;
                    sLevel = sLevel + cChar.ToString();
                }
                else if (bStart)
                {
                    break;
                }

            }

            if (bStart)
            {
                int num;
                if (int.TryParse(sLevel, out num))
                {
                    switch (sLevel) {
                        case "0000":
                            nValue = 21.0 / 1000;
                            return true;
                        case "000":
                            nValue = 34.0 / 1000;
                            return true;
                        case "00":
                            nValue = 47.0 / 1000;
                            return true;
                        case "0":
                            nValue = 60.0 / 1000;
                            return true;
                        case "1":
                            nValue = 73.0 / 1000;
                            return true;
                        case "2":
                            nValue = 86.0 / 1000;
                            return true;
                        case "3":
                            nValue = 99.0 / 1000;
                            return true;
                        case "4":
                            nValue = 112.0 / 1000;
                            return true;
                        case "5":
                            nValue = 125.0 / 1000;
                            return true;
                        case "6":
                            nValue = 138.0 / 1000;
                            return true;
                        case "8":
                            nValue = 164.0 / 1000;
                            return true;
                        case "10":
                            nValue = 190.0 / 1000;
                            return true;
                        case "12":
                            nValue = 216.0 / 1000;
                            return true;
                    }

                    
                }
            }

            return false;
        }

        /// <summary>
        /// '#' is checked before '/', so "#1/2" uses the table. Text with '(' skips the fraction
        /// parser, so "(1/2)" reads only its first digit run, 1.
        /// </summary>
        private bool iExtractNumberFromString(string sInput, ref double nValue)
        {
            string sLevel = string.Empty;
            bool bStart = false;

            if (sInput.Contains("#"))
            {
                return iExtractNumberFromPoundString(sInput, ref nValue);
            }

            if (sInput.Contains("/") && !sInput.Contains("("))
            {
                return iExtractNumberFromFractionString(sInput, ref nValue);
            }

            // Collects the first unbroken run of digits and dots: "Size 2.5 in" yields 2.5, while
            // "v1.2.3" yields "1.2.3", which Double.TryParse rejects.
            foreach (char cChar in sInput)
            {
                if (char.IsDigit(cChar) || cChar == '.')
                {
                    bStart = true;
                    sLevel = sLevel + cChar.ToString();
                }
                else if (bStart)
                {
                    break;
                }
                
            }

            if (bStart)
            {
                return Double.TryParse(sLevel, out nValue);
            }

            return false;
        }
	}
	
}
