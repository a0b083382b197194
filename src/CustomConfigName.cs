using System.Data;

namespace sldtoolboxdata
{
    //
    // The CustomConfig class is a wrapper
    // to map the DataRow of the worksheet "CustomConfigNames"
    // to a strongly typed class.
    //    
    public class CustomConfigName
    {
        string iConfigName;
        string iCustomConfigName;

        //
        // The DataRow is mapped to the values of
        // this CustomConfig instance.
        //
        public CustomConfigName(DataRow drInput)
        {
            this.iConfigName = drInput["cfg_name"].ToString();
            this.iCustomConfigName = drInput["custom_cfg_name"].ToString();
        }

        //
        // Saved configuration name. This is the key
        // string which identifies the assigned configuration
        // name e.g. standard meters, standard inch, etc.
        //
        public string ConfigNameValue
        {
            get { return this.iConfigName; }
        }

        //
        // The custom data preparation sets custom names to 
        // configurations e.g.:
        // {Config Name}   {Custom Config Name}
        // = M               Standard meters
        // = in              Standard inch
        // = 1                 Standard mm
        //

        public string CustomConfigNameValue
        {
            get { return this.iCustomConfigName; }
            set { this.iCustomConfigName = value; }
        }
    }

}
