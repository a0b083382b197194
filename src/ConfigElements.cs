/*
 * Holds a named, ordered list of ConfigElement objects for COM callers through IConfigElements;
 * elements are appended internally with Add and read by index.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace sldtoolboxdata
{
	/// <summary>
	/// Required ATL Interface: IConfigElements
	/// </summary>
	/// 
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("1F443774-2A02-48b5-86A7-146FC6113596")]
	[ComVisible(true)]

	public class ConfigElements : IConfigElements
	{
		string iConfigName = null;

		/// <summary>
		/// Stays null until the first Add, so the readers below treat null as an empty list.
		/// </summary>
		List<ConfigElement> iConfigElements = null;

		internal void Add(ConfigElement newElem)
		{
			if (this.iConfigElements == null)
			{
				this.iConfigElements = new List<ConfigElement>();
			}
				
			this.iConfigElements.Add(newElem);
		}

		#region IConfigElements Members

		public string ConfigName
		{
			get
			{
				return iConfigName;
			}
			set
			{
				iConfigName = value;
			}
		}

		public int ElementCount
		{
			get
			{
                if (this.iConfigElements == null)
                {
                    return 0;
                }
				return this.iConfigElements.Count;
			}
		}

        public IConfigElement GetElement(int nWhichOne)
        {
            // Negative or too large indexes return null instead of throwing, e.g. with 2 elements,
            // index 2 gives null.
            if ((this.iConfigElements == null) || (nWhichOne < 0) || (nWhichOne >= this.iConfigElements.Count))
            {
                return null;
            }
            return this.iConfigElements[nWhichOne] as IConfigElement;
        }

        #endregion
    }
}
