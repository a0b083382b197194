/*
 * Loads a case-insensitive lookup table from an XML file of rec elements and maps input strings to
 * their stored text, with a self-check that writes failures to a stream. The constructor fills the
 * dictionary once, both TranslateString overloads read it, and the private check runs each sample
 * through both overloads so they must agree. When no dictionary was created, the first overload
 * passes the input through and the second reports failure.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace sldtoolboxdata
{
    public class ApiStringTranslation
    {
        /// <summary>
        /// Keys are stored lower-cased. Stays null when loading fails before the dictionary is
        /// created.
        /// </summary>
        private Dictionary<string, string> _translations;

        public ApiStringTranslation(string sTransXmlFilename)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(sTransXmlFilename);
                XmlNodeList recs = doc.SelectNodes("//rec");
                _translations = new Dictionary<string, string>();
                string sKey = "";
                string sVal = "";
                // Each rec's first child is the key and its second child is the value. A repeated
                // key keeps the last value, and an exception partway through is swallowed, leaving
                // the entries added so far.
                foreach (XmlNode rec in recs)
                {
                    sKey = rec.ChildNodes[0].InnerText.ToLower();
                    sVal = rec.ChildNodes[1].InnerText;
                    _translations[sKey] = sVal;
                }
            }
            catch (Exception)
            {
            }
        }

        public string TranslateString(string sInput)
        {
            string sOutput = sInput;

            if (_translations != null)
            {
                try
                {
                    // A missing key falls through to returning the input unchanged, e.g. "abc"
                    // with no entry returns "abc".
                    sOutput = _translations[sInput.ToLower()];
                }
                catch (KeyNotFoundException)
                {

                }
            }

            return sOutput;
        }
        /// <summary>
        /// Returns false only when nothing was loaded. Otherwise it returns true whether or not the
        /// key exists, and leaves sOutput untouched when the key is absent.
        /// </summary>
        public bool TranslateString(string sInput, ref string sOutput)
        {
            if (_translations == null) { return false; }
            try
            {
                if (_translations.ContainsKey(sInput.ToLower()))
                {
                    sOutput = _translations[sInput.ToLower()];
                }
                return true;
            }
            catch (KeyNotFoundException)
            {

            }

            return false;
        }

        private bool attemptTrans(string goesin, string comesout, StreamWriter sw)
        {
            string res = "";
            // res starts empty, so a key missing from the table leaves "" from the ref overload
            // and fails the second comparison.
            if (comesout != this.TranslateString(goesin))
            {
                sw.WriteLine(goesin + " not translated correctly");
                return false;
            }
            this.TranslateString(goesin, ref res);
            if (comesout != res)
            {
                sw.WriteLine(goesin + " not translated correctly");
                return false;
            }
            return true;
        }

        internal bool Test(StreamWriter sw)
        {
            try
            {
                // Stops at the first failing sample; attemptTrans has already written its failure
                // line.
                if (!attemptTrans("FORMING_TAPDRILL", "Forming Tap Drill", sw)) { return false; }

                if (! attemptTrans("M_DIM", "M Dimension", sw)) { return false; }
                if (! attemptTrans("OD1", "Outside Diameter 1", sw)) { return false; }
                if (! attemptTrans("BR_GROOVE_WD", "BR Groove Diameter", sw)) { return false; }
                if (! attemptTrans("MINOR_DIA", "Minor Diameter", sw)) { return false; }
                if (! attemptTrans("xxSLOT_WID", "Slot Width", sw)) { return false; }
                if (! attemptTrans("RING_FREE_DIA", "Ring Free Diameter", sw)) { return false; }
                if (! attemptTrans("Coeff_2", "Coefficient 2", sw)) { return false; }
                if (! attemptTrans("POINT_LG", "Point LG", sw)) { return false; }
            }
            catch (Exception ex)
            {
                sw.WriteLine("ERROR:  Caught exception in Translation, " + ex.Message);
                return false;
            }
            return true;
        }
    }
}
