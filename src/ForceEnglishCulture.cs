using System;

namespace sldtoolboxdata
{
    /// <summary>
    /// Use in a using block. Dispose restores the saved culture on the current thread only, so it
    /// must run on the constructing thread.
    /// </summary>
    public class ForceEnglishCulture : IDisposable
    {
        public ForceEnglishCulture()
        {
            _saved_culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // change the current culture / region to "US English" in the current thread
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
        }

        public void Dispose()
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = _saved_culture;
        }

        System.Globalization.CultureInfo _saved_culture;
    }
}
