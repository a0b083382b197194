/*
 * Classifies COM status codes by sign alone: a negative value, which has the severity bit set, is
 * a failure, and zero or any positive code counts as success.
 */
using System.Runtime.InteropServices;

namespace sldtoolboxdata
{
    // Helpers to test HRESULT values
    [ComVisible(false)]
    public class HRESULT_UTILITY
    {
        public static bool SUCCEEDED(HRESULT hr)
        {
            return (int)hr >= 0;
        }

        public static bool SUCCEEDED(int hr)
        {
            return hr >= 0;
        }

        public static bool FAILED(HRESULT hr)
        {
            return (int)hr < 0;
        }

        public static bool FAILED(int hr)
        {
            return hr < 0;
        }
    }
}
