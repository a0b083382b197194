using System;
using System.Collections.Generic;
using Microsoft.Win32;
using sldtoolboxdata;

namespace sldtoolboxdata.Tests
{
    /// <summary>
    /// Writes toolbox settings through TbReg, as the program does, and on Dispose puts Mono's
    /// registry back as it was: each value it changed gets its old value or goes, and each key it
    /// created goes once it is empty.
    /// </summary>
    public sealed class RegistrySettings : IDisposable
    {
        private readonly List<Tuple<string, string, object>> _previous = new List<Tuple<string, string, object>>();
        private readonly List<string> _created = new List<string>();

        public void Set(string subKey, string name, string value)
        {
            string path = "";
            foreach (string part in new[] { "software", "solidworks", "solidworks " + AppUtils.GetSolidworksVersion(), subKey })
            {
                path += (path.Length == 0 ? "" : @"\") + part;
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(path))
                {
                    if (key == null)
                        _created.Add(path);
                }
            }
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(path))
            {
                _previous.Add(Tuple.Create(path, name, key == null ? null : key.GetValue(name)));
            }
            new TbReg(subKey).SetValue(name, value);
            // Mono writes its registry to disk a few seconds later; another process reads it now.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(path))
            {
                key.Flush();
            }
        }

        public void Dispose()
        {
            for (int i = _previous.Count - 1; i >= 0; i--)
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(_previous[i].Item1, true))
                {
                    if (_previous[i].Item3 == null)
                        key.DeleteValue(_previous[i].Item2, false);
                    else
                        key.SetValue(_previous[i].Item2, _previous[i].Item3);
                }
            }
            for (int i = _created.Count - 1; i >= 0; i--)
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(_created[i]))
                {
                    if (key == null || key.ValueCount > 0 || key.SubKeyCount > 0)
                        continue;
                }
                Registry.CurrentUser.DeleteSubKey(_created[i], false);
            }
        }
    }
}
