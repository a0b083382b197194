namespace sldtoolboxdata
{
    /// <summary>
    /// Base class for the folder in which materials and classifications will be contained
    /// </summary>
    public class SwMaterialFolderBase
    {
        private string _name;
        public SwMaterialFolderBase(string name)
        {
            _name = name;
        }
        public override string ToString()
        {
            return _name;
        }
        /// <summary>
        /// Name of the folder
        /// </summary>
        public virtual string Name
        {
            get { return _name; }
        }
        /// <summary>
        /// Is the folder expanded in the tree view
        /// </summary>
        public virtual bool IsExpanded
        {
            // Base folders never expand or select, and writes are ignored, so tree-view bindings
            // on these have no effect.
            get { return false; }
            set { }
        }
        /// <summary>
        /// Is the folder Selected in the tree view
        /// </summary>
        public bool IsSelected
        {
            get { return false; }
            set { }
        }
    }
}
