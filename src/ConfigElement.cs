/*
 * Holds one configuration entry built from a rule definition: its feature type, feature name,
 * value and a unit-conversion flag, exposed to COM through IConfigElement. The parameter type
 * stays eUndefined unless the definition is a RuleDef with a parameter ID.
 */
using System;
using System.Runtime.InteropServices;

namespace sldtoolboxdata
{
	/// <summary>
	/// Required ATL Interface: IConfigElement
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("01733BD4-FBFA-4c15-A9A4-1DB7B24D83AF")]
	[ComVisible(true)]
	public class ConfigElement : RuleElement, IConfigElement
	{
		private ModelFeatureType iConfigElementType;
		private string iFeatureName;

		private bool iConvertUnit;

		public ConfigElement(RuleDefBase rdb, string sFeatureName, string sValue, bool bConvertUnit)
			: base(rdb)
		{

			this.iConfigElementType = rdb.FeatureType;
			this.ParameterType = sldtoolboxdata.ParameterType.eUndefined;
			if (rdb is RuleDef)
			{
				RuleDef iRdb = rdb as RuleDef;
				if (iRdb.ParameterID != null)
				{
					this.ParameterType = iRdb.ParameterID.MainParameterType;
				}
			}

			this.iFeatureName = sFeatureName;
			// The value lives in the inherited Value property, which FeatureValue returns.
			this.Value = sValue;

			this.iConvertUnit = bConvertUnit;

		}

		public ModelFeatureType FeatureType
		{
			get { return this.iConfigElementType; }
			set { this.iConfigElementType = value; }
		}

		public string FeatureName
		{
			get { return this.iFeatureName; }
		}

		public string FeatureValue
		{
			get { return this.Value; }
		}

		public bool ConvertUnit
		{
			get { return this.iConvertUnit; }
		}

	}
}
