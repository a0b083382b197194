using System;
using System.Collections;
using System.Collections.Generic;

namespace sldtoolboxdata
{
    /// <summary>
    /// Iterprets the GridValues passed in via InitSolver method.
    /// </summary>
    class GridValues : IEnumerable
    {
        /// <summary>
        /// Holds item ID or custom property name mapped to its value, as parsed from the grid
        /// string.
        /// </summary>
        private Dictionary<string, string> iGridValues;

        /// <summary>
        /// The separator the input used, which GridValuesString joins with again.
        /// </summary>
        private char iItemDivider;

        /// <summary>
        /// Default constructor, parses the Grid value coming from the Solidworks Property Manager.
        /// </summary>
        /// <param name="sInput"></param>
        public GridValues(string sInput)
        {
            iGridValues = new Dictionary<string, string>();

            // The default separator is '^', but when the input contains the record separator
            // character (code 30) that character is used instead. A value may then contain '^'
            // without being split.
            char cItemDivider = '^';
            string sItemDivider = char.ConvertFromUtf32(30);
            if (sInput.Contains(sItemDivider))
            {
                cItemDivider = sItemDivider[0]; // char handling for delimited string
            }
            iItemDivider = cItemDivider;

            // Throws if sInput is null. An empty string gives one empty item, which has no '=' and
            // is skipped.
            string[] values = sInput.Split(cItemDivider);
            if (values != null)
            {
                foreach (string sItem in values)
                {
                    // Items without '=' are dropped, and only the first occurrence of a key is
                    // kept. For example "3=M6^3=M8" stores 3=M6.
                    if (sItem.Contains("=") &&
                        !iGridValues.ContainsKey(StringUtil.LeftOf(sItem, '=')))
                    {
                        iGridValues.Add(StringUtil.LeftOf(sItem, '='), StringUtil.RightOf(sItem, '='));
                    }
                }
            }
        }
        /// <summary>
        /// Sets an items value for use in the recommender.
        /// </summary>
        /// <param name="sID"></param>
        /// <param name="sNewValue"></param>
        public void SetItemValue(string sID, string sNewValue)
        {
            // Unlike the constructor, this overwrites an existing key or adds a new one.
            iGridValues[sID] = sNewValue;
        }

        /// <summary>
        /// Converts Key/Value Pairs into a delimited string.
        /// </summary>
        public string GridValuesString
        {
            get
            {
                string sGridValues = string.Empty;
                // Joins with the input's separator, so a value containing '^' in a string that
                // used the code 30 separator survives a round trip through the constructor.
                foreach (KeyValuePair<string, string> pair in iGridValues)
                {
                    if (!string.IsNullOrEmpty(sGridValues))
                    {
                        sGridValues += iItemDivider;
                    }
                    sGridValues += pair.Key + "=" + pair.Value;
                }
                return sGridValues;
            }
        }

        /// <summary>
        /// Gets the current value of an item id
        /// </summary>
        /// <param name="sID"></param>
        /// <returns></returns>
        public string ItemValue(string sID)
        {
            // A missing key yields an empty string, so a caller cannot tell an absent item from an
            // empty value.
            if (iGridValues.ContainsKey(sID))
            {
                return iGridValues[sID];
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets the ruledef value, by name for a custom property and otherwise by rule ID.
        /// </summary>
        /// <param name="rdb"></param>
        /// <returns></returns>
        public string ItemValue(RuleDefBase rdb)
        {
            // Custom property rules are keyed by name in the grid string; all other rules are
            // keyed by their numeric rule ID.
            if (rdb is RuleDefCustomProperty)   // handle custom property
            {
                RuleDefCustomProperty cp = rdb as RuleDefCustomProperty;

                return ItemValue(cp.Name);
            }

            return ItemValue(rdb.RuleId.ToString());
        }

        public IEnumerator GetEnumerator()
        {
            return (IEnumerator)iGridValues.GetEnumerator();
        }
    }
}
