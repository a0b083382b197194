/*
 * Collects the data check errors for one ToolboxFile and keeps one entry per name and error type,
 * whose row position text grows as more rows are reported. For duplicate configuration or part
 * names the file supplies the first row that holds the name, so the entry lists the original row
 * along with each duplicate.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace sldtoolboxdata
{
    public class SolveErrors
    {
        List<dataCheckError> dataErrors;

        ToolboxFile _tf;

        public SolveErrors(ToolboxFile tf)
        {
            _tf = tf;
            dataErrors = new List<dataCheckError>();
        }

        public int errorCount()
        {
            return dataErrors.Count;
        }


        /// <summary>
        /// ConfigName must not be null, and names are compared with case.
        /// </summary>
        public void AddError(string ConfigName, DataErrorType_e dataErrorType, string rowPosition)
        {
            bool foundError = false;


            for (int nCount = 0; nCount < dataErrors.Count; nCount++)
            {
                string s = dataErrors[nCount].ConfigPartName;
                DataErrorType_e derr = dataErrors[nCount].DataErrorType;

                if (ConfigName.Equals(s) && dataErrorType == derr)
                {
                    foundError = true;
                    string DataRow = dataErrors[nCount].ErrorRowPosition;


                    if (string.IsNullOrEmpty(DataRow))
                    {
                        if (derr == DataErrorType_e.eDuplicateConfigName)
                        {
                            DataRow = _tf.getFirstConfigNameRow(ConfigName) + ",";
                        }
                        else if (derr == DataErrorType_e.eDuplicatePartName)
                        {
                            DataRow = _tf.getFirstPartNameRow(ConfigName) + ",";
                        }
                    }

                    // Each later report adds a comma and its row. Example: a duplicate
                    // configuration name A first found at row 7, whose first row in the file is 3,
                    // is stored as 3,7, and a second report at row 9 gives 3,7,9.
                    DataRow = DataRow + "," + rowPosition;
                    dataErrors[nCount].ErrorRowPosition = DataRow;
                    break;
                }
            }

            if (!foundError)
            {
                // Only the first report of a duplicate name gets the first-row prefix; other error
                // types store rowPosition as given.
                if (dataErrorType == DataErrorType_e.eDuplicateConfigName)
                {
                    rowPosition = _tf.getFirstConfigNameRow(ConfigName) + "," + rowPosition;
                }
                else if (dataErrorType == DataErrorType_e.eDuplicatePartName)
                {
                    rowPosition = _tf.getFirstPartNameRow(ConfigName) + "," + rowPosition;
                }
                dataErrors.Add(new dataCheckError(ConfigName, dataErrorType, rowPosition));
            }
        }

        /// <summary>
        /// ElementAt throws when no is outside 0 to the count minus one.
        /// </summary>
        public dataCheckError getError(int no)
        {
            return dataErrors.ElementAt(no);
        }

        /// <summary>
        /// Returns the live list, so changes made through it change this collection.
        /// </summary>
        public List<dataCheckError> DataError
        {
            get 
            {
                return dataErrors;
            }
        }


    }

    public class dataCheckError
    {
        string _errorStr;
        string _configPartName;
        protected DataTableType_e _dataTableType;

        private DataErrorType_e _dataErrorType;

        private string _errorRowPosition;

        public dataCheckError(string ConfigName, DataErrorType_e dataErrorType, string rowPosition)
        {
            _configPartName = ConfigName;
            _dataErrorType = dataErrorType;
            _errorRowPosition = rowPosition;
        }

        public string ConfigPartName
        {
            get
            {
                return _configPartName;
            }
        }

        public DataErrorType_e DataErrorType
        {
            get { return _dataErrorType; }
        }

        /// <summary>
        /// The stored text is read back through strDataType.
        /// </summary>
        public void setErrorStr(string errorStr)
        {
            _errorStr = errorStr;
        }

        public string strDataType
        {
            get { return _errorStr; }
        }

        public string ErrorRowPosition
        {
            get { return _errorRowPosition; }
            set { _errorRowPosition = value; }
        }
    }
}
