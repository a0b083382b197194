using System;

namespace sldtoolboxdata
{
    public class GraphicDatasetItem
    {
        public string DisplayText { get { throw new NotImplementedException(); } }
        public bool Enabled { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
    }
}
