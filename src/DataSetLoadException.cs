using System;

namespace sldtoolboxdata
{
	/*!
	\class  DataSetLoadException
	\brief  Custom exception used to indicate there is a problem loading
		the specified data set.  
	*/
	/*!
	\fn DataSetLoadException::DataSetLoadException(ErrorEnums eErr)
	\brief  Constructs a custom exception with a specified error enum value
	*/
	/*!
	\fn DataSetLoadException::Exception
	\brief  Returns the error enum (\ref ErrorEnums) value used to construct
		an instance of this class.
	\return The error enum passed into the constructor for this class.
	*/

    public class DataSetLoadException : Exception
    {
        /// <summary>
        /// The message is the enum member's name, or its number when the value is not a defined
        /// member.
        /// </summary>
        public DataSetLoadException(ErrorEnums eErr)
            : base(eErr.ToString())
        {
            this.iErrorEnum = eErr;
        }

        public ErrorEnums Exception
        {
            get
            {
                return this.iErrorEnum;
            }
        }
 
        private ErrorEnums iErrorEnum;
    }
}
