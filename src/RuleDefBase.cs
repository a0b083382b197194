using System;
using System.Collections.Generic;

namespace sldtoolboxdata
{
    /// <summary>
    /// Base for one rule column of a configuration table. Subclasses supply the values, the
    /// stepping through them, and how a value is solved.
    /// </summary>
    public abstract class RuleDefBase
    {
        #region Member Variables

        private int    _rule_id;
        /// <summary>
        /// -1 means no column has been assigned yet.
        /// </summary>
        private int    _column_number = -1;
        private string _column_name;

        #endregion

        #region Public Methods

        public abstract String Name { get; set;  }
        public abstract String CurrentValue { get; set; }
		/// <summary>
		/// By default a rule accepts an empty value; subclasses may override this.
		/// </summary>
		public virtual bool CanHaveEmptyValue()
		{
			return true;
		}
		public abstract List<string> Values { get; }
        /// <summary>
        /// Both Move methods return false at the end of the list without changing the current
        /// value.
        /// </summary>
        public abstract bool MoveToNextValue();
        public abstract bool MoveToPreviousValue();
        /// <summary>
        /// Sets the display type of the value 'type'
        /// </summary>
        public abstract RuleDisplayTypeEnum DisplayType { get; set; }
        /// <summary>
        /// True if the value should appear in the configuration table
        /// </summary>
        public abstract bool ShowInConfigTable { get; } 
        /// <summary>
        /// True if the value should appear in the property manager (ABF)
        /// </summary>
        public abstract bool ShowInPropertyManager { get; }    
        public abstract bool HasMultipleValues { get; }
        /// <summary>
        /// False unless a subclass overrides it.
        /// </summary>
        public virtual bool Controller { get { return false; } }
        /// <summary>
        /// The type of FeatureType that this class represents
        /// </summary>
        public abstract ModelFeatureType FeatureType { get; } 

        public abstract ErrorEnums Solve(
            ref String sErrorMessage,
            SolveValueMethod eSolveMethod,
            string sSolveMethodValue,
            bool bErrorOnEmptyValues);

        public abstract bool IsValid(ref String errorMessage);

        #endregion

        #region Properties

        public int RuleId
        {
            get { return _rule_id; }
            set { _rule_id = value; }
        }

        public int ColumnNumber
        {
            get { return _column_number; }
            set { _column_number = value; }
        }

        public string ColumnName
        {
            get { return _column_name; }
            set { _column_name = value; }
        }

        public abstract string SaveValue { get; }

        #endregion

    }
}
