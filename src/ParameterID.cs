using System;
using System.Collections.Generic;

namespace sldtoolboxdata
{
    /// <summary>
    /// Parses a Parameter ID, could contain multiple comma delimted values.  Allows for
    /// determing if a parameter ID is a certain parameter type.
    /// </summary>
    public class ParameterID
    {
        /// <summary>
        /// Stays null until first queried; IsParameter and MainParameterType parse on demand.
        /// </summary>
        private List<ParameterType> iTypes;
        private string iInputString;

        /// <summary>
        /// CTor for ParamerID class, input string is the ParamerID coming from
        /// ToolBoxData.txt.  Will be a number that maps to the ParameterType enum.
        /// </summary>
        /// <param name="sInput">i.e 1,2,7</param>
        public ParameterID(string sInput)
        {
            iInputString = sInput;
        }

        private void ParseInputString()
        {
            // A null or empty input leaves iTypes null, so every later query parses again and
            // finds nothing.
            if (!string.IsNullOrEmpty(iInputString))
            {
                string[] idType = iInputString.Split(',');
                if (idType != null)
                {
                    // Filled aside and kept only once every entry has parsed.
                    List<ParameterType> types = new List<ParameterType>();
                    foreach (string sItem in idType)
                    {
                        if (!string.IsNullOrEmpty(sItem))
                        {
                            // Convert.ToInt32 throws on non-numeric text such as "a". RuleDef's
                            // constructor wraps its own creation of this object in a try, but a
                            // failure here surfaces later, in the caller that queries it.
                            int nItem = Convert.ToInt32(sItem.Trim());
                            // Numbers that match no ParameterType member are silently dropped. For
                            // example "1,2,9999" keeps only the types for 1 and 2.
                            foreach (ParameterType parmType in Enum.GetValues(typeof(ParameterType)))
                            {
                                if (nItem == (int)parmType)
                                {
                                    types.Add(parmType);
                                    break;
                                }
                            }
                        }
                    }
                    iTypes = types;
                }
            }
        }

        /// <summary>
        /// Determines if a ParmeterID is a given parameter type.
        /// </summary>
        /// <param name="eTypeRequested"></param>
        /// <returns>Yes/No</returns>
        public bool IsParameter(ParameterType eTypeRequested)
        {
            if (iTypes == null)
            {
                ParseInputString();
            }
            if (iTypes != null && iTypes.Contains(eTypeRequested))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the number value of the main ParameterType.
        /// </summary>
        public ParameterType MainParameterType
        {
            get
            {
                if (iTypes == null)
                {
                    ParseInputString();
                }
                if (iTypes == null || iTypes.Count == 0)
                {
                    return ParameterType.eUndefined;
                }

                // just take the first item from the list since we do not have any logic
                // for having more than one.  They are there to make the resulting toolbox
                // configuration unique in SW Pack and Go
                return iTypes[0];
            }
        }
    }
}
