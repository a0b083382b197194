using System.Data;

namespace sldtoolboxdata
{
    //
    // The CustomDesignation class is a wrapper
    // to map the DataRow of the worksheet "CustomDesignations"
    // to a strongly typed class.
    //    
    public class CustomDesignation
    {
        string iConfigName;
        string iDesignation;
        string iCustomDesignation;

        //
        // The DataRow is mapped to the values of
        // this CustomDesignation instance.
        //
        public CustomDesignation(DataRow drInput)
        {
            this.iConfigName = drInput["cfg_name"].ToString();
            this.iDesignation = drInput["designation"].ToString();
            this.iCustomDesignation = drInput["custom_designation"].ToString();
        }

        //
        // Saved configuration name. This is the key
        // string which identifies the assigned designation.
        //
        public string ConfigNameValue
        {
            get { return this.iConfigName; }
        }

        //
        // The original designation string which is defined
        // in the excel table filling the Description property
        // of the oxdt for export purposes.
        //
        public string DesignationValue
        {
            get { return this.iDesignation; }
        }

        //
        // The custom symbol name defined for SolidWorks using
        // the oxdt as carriage medium for data preparation.
        //
        public string CustomDesignationValue
        {
            get { return this.iCustomDesignation; }
            set { this.iCustomDesignation = value; }
        }
    }
}
