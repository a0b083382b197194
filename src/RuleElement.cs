using System;
using System.Runtime.InteropServices;

namespace sldtoolboxdata
{
    /// <summary>
    /// The class RuleElement stores Toolbox rules in data elements that are persistent between calls from
    /// the Property Manager.  The Property Manager sets all the initial display items and values and 
    /// throws back the RuleElements array on calls from the Solver.  The RuleElement allows the Solver
    /// to persistent the ID (RuleId), the Value, ParameterType (used for length property in Solver), and IsController.
    /// </summary>
    [Guid("B93B79CA-925F-45ba-AAD6-22561106D156")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisibleAttribute(true)]
    public class RuleElement : IRuleElement
    {
        private string iCurrentValue;
        private int iID;
        private bool iIsController;
        private ParameterType iParameterType;

        /// <summary>
        /// The RuleElement default constructor.
        /// </summary>
        /// <param name="rdb"></param>
        public RuleElement(RuleDefBase rdb)
        {
            // Takes a snapshot of the rule's state at construction. Later changes to the rule are
            // not reflected here.
            iID = rdb.RuleId;
            RuleDef rd = rdb as RuleDef;
            // Only a full RuleDef carries a ParameterID. Any other rule, or one without a
            // ParameterID, keeps the enum's default value.
            if (rd != null)
            {
                if (rd.ParameterID != null)
                {
                    iParameterType = rd.ParameterID.MainParameterType;
                }
            }
            iIsController= rdb.Controller;
            iCurrentValue = rdb.CurrentValue;
        }

        /// <summary>
        /// The unique Id for a rule element, maps to the Grid_Item_Number.
        /// </summary>
        public int ID
        {
            get
            {
                return iID;
            }
            set
            {
                iID = value;
            } 
        }
        /// <summary>
        /// The value showing in the rule element.
        /// </summary>
        public string Value
        {
            get
            {
                return iCurrentValue;
            }
            set
            {
                iCurrentValue = value;
            }
        }

        /// <summary>
        /// The type of parameter indicates the type of rule this element is, short, medium, long, hole depth, and end offset.
        /// </summary>
        public ParameterType ParameterType
        {
            get
            {
                return iParameterType;
            }
            set
            {
                iParameterType = value;
            }
        }

        /// <summary>
        /// YES/NO the element is a controller.
        /// </summary>
        public bool IsController
        {
            get
            {
                return iIsController;
            }
            set
            {
                iIsController = value;
            }
        }
    }
}
