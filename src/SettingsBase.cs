/*
 * Declares abstract typed reads and writes of settings addressed by key name; each getter also
 * takes a default value, and SetValue is overloaded for string, bool, int and double.
 */
using System.Windows;

namespace sldtoolboxdata
{
    /// <summary>
    /// Interface that toolbox feature makers could use in the toolbox engine
    /// config.xml file
    /// </summary>
    public abstract class SettingsBase
    {
        public abstract bool GetBoolValue(string sKeyName,
                                          bool bDefaultValue);
        public abstract string GetStringValue(string sKeyName, string sDefaultValue);
        public abstract int GetIntValue(string sKeyName,
                                          int nDefaultValue);
        /// <summary>
        /// Overload resolution picks among the four SetValue methods by the argument's compile-time
        /// type, so an int literal reaches the int version.
        /// </summary>
        public abstract void SetValue(string sKeyName, string sValue);
        public abstract void SetValue(string sKeyName, bool bValue);
        public abstract void SetValue(string sKeyName, int nValue);
        public abstract void SetValue(string sKeyName, double nValue);
    }
}
