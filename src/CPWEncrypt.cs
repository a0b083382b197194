using System;
using System.Linq;

namespace sldtoolboxdata
{
    /// <summary>
    /// Reversible transform used for the stored password, question and answer;
    /// DecryptString(EncryptString(s)) returns s. The char casts wrap in both directions, so large
    /// code points still round-trip.
    /// </summary>
    class CPWEncrypt
    {
        //****************************************************************
        //	Class Name:		CPWEncrypt
        //	Abstract:		This class provides ToolboxAdmin access password encryption
        //					decryption functionality.
        //	Return Values:	N/A
        //****************************************************************

        // Encrypts the original string 
        public static string EncryptString(string sText)
        {
            // Throws on null and maps empty to empty. For "abcd": Scramble gives "bdac", then
            // shifts of 4+i give 'b'+4='f', 'd'+5='i', 'a'+6='g', 'c'+7='j', so "figj".
            string sReturn = "";
            char myCh;

            if (0 == sText.CompareTo(string.Empty))
                return "";

            // Call scramble string function (sample swap)
            string strText = Scramble(sText);

            // Get length of string
            int iTextLen = strText.Length;

            for (int i = 0; i < strText.Length; i++)
            {
                //Shift the character by the string length plus its position
                myCh = (char)(strText[i] + iTextLen + i);
                sReturn += myCh.ToString();
            }

            //Return the encrypted string
            return sReturn;
        }
        // Restores the original string from the encrypted string 
        public static string DecryptString(string sText)
        {
            // The encrypted length equals the scrambled length, so the same shifts are undone:
            // "figj" gives "bdac", and UnScramble gives "abcd". Null input throws.
            string strTextDecryptEnd = "";
            char myCh;
            char myChUni;

            // Get length of string
            int iTextLen = sText.Length;

            // Convert the encrypted character to its original value
            for (int i = 0; i < iTextLen; i++)
            {
                myChUni = sText[i];

                //Shift the character back by the string length plus its position
                myCh = (char)(myChUni - iTextLen - i);

                // Add decrypted character to returned string
                strTextDecryptEnd += myCh.ToString();
            }

            // Call unscramble function
            return UnScramble(strTextDecryptEnd);
        }

        // Called from encrypt to scramble the string
        private static string Scramble(string sValue)
        {
            // Assign to string to be scrambled and create the required string objects
            string strScram = sValue;
            // Odd indexes go first, then even ones, e.g. "abcde" becomes "bd" + "ace" = "bdace".
            string firstSection = "";
            string secondSection = "";

            //Loop to add chars alternately into either the FirstSection or SecondSection strings based on sValue length
            for (int j = 0; j < sValue.Length; j++)
            {
                if (j % 2 == 0)
                    secondSection = secondSection + strScram.Substring(j, 1);
                else
                    firstSection = firstSection + strScram.Substring(j, 1);
            }

            // Concatenate the first and second section strings and set values to the scrambled word
            strScram = firstSection + secondSection;
            return strScram;
        }
        // Called from decrypt to unscramble the string
        private static string UnScramble(string sValue)
        {
            string strScram = sValue;

            // Declare and initialize variables
            int iFirstCount = 0;
            int iSecondCount = 0;
            int iStrLen = strScram.Length;
            // len/2 equals the number of odd indexes, so "bdace" splits back into "bd" and "ace".
            // Even positions then draw from the second part.
            string firstSection = strScram.Substring(0, iStrLen / 2);
            string secondSection = strScram.Substring(iStrLen / 2);
            strScram = "";

            //Retrieve the characters alternately from the FirstSection and SecondSection strings based on the input string length
            for (int k = 0; k < iStrLen; k++)
            {
                if (k % 2 == 0)
                {
                    strScram += secondSection[iSecondCount].ToString();
                    iSecondCount++;
                }
                else
                {
                    strScram += firstSection[iFirstCount].ToString();
                    iFirstCount++;
                }
            }
            return strScram;
        }
    }
}
