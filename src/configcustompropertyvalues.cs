/*
 * Stores custom property values per configuration in a dictionary keyed by the configuration name
 * joined to the property name; the dictionary is created on the first set. Setting overwrites an
 * existing key. Getting reports through its return value whether the key was found and writes the
 * ref argument only on a hit.
 */
using System;
using System.Collections.Generic;
namespace sldtoolboxdata
{
    public class ConfigCustomPropertyValues
    {
        #region Public methods
        Dictionary<String, String> iCustPropDic;
        List<CustPropValue> iCustProps;

        public void SetConfigCustomPropertyValue(string sConfigName, string sPropertyName, string sPropertyValue)
        {
            // Plain concatenation with no separator, so configuration "A1" with property "B" and
            // configuration "A" with property "1B" share the key "A1B".
            string sKey = sConfigName + sPropertyName;
            if (iCustPropDic == null)
                iCustPropDic = new Dictionary<string, string>();
            else
            {
                if (iCustPropDic.ContainsKey(sKey))
                {
                    iCustPropDic[sKey] = sPropertyValue;
                    return;
                }
            }
            iCustPropDic.Add(sKey, sPropertyValue);

        }

        /// <summary>
        /// On a miss the ref argument keeps whatever the caller passed in.
        /// </summary>
        public bool GetConfigCustomPropertyValue(string sConfigName, string sPropertyName, ref string sPropertyValue)
        {
            if (iCustPropDic != null)
            {
                string sKey = sConfigName + sPropertyName;
                if (iCustPropDic.ContainsKey(sKey))
                {
                    sPropertyValue = iCustPropDic[sKey];
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// False both before any value has been set and when the dictionary is empty.
        /// </summary>
        public bool CustProcDictionaryhasValue()
        {
            bool bHasvalue = false;
            if (iCustPropDic == null)
                return false;
            if (iCustPropDic.Count > 0)
                bHasvalue = true;
            else
                bHasvalue = false;

            return bHasvalue;
        }
        #endregion
    }

    /// <summary>
    /// Holds one configuration, property and value triple as public fields.
    /// </summary>
    class CustPropValue
    {
        #region Member Variables

        public string iConfigName;
        public string iPropertyName;
        public string iPropertyValue;
        

        #endregion
        #region Constructor
        public CustPropValue(string sConfigName, string sPropertyName, string sPropertyValue)
        {
            iConfigName = sConfigName;
            iPropertyName = sPropertyName;
            iPropertyValue = sPropertyValue;
        }
        #endregion
    }

}
