/*
 * Builds the folder list a material picker binds to: an optional Favorites folder read from the
 * "Material" registry settings, then one SwMaterialDatabase per .sldmat file in each search path.
 * Every folder and material shares the caller's CustomPropertyValue, so a selection anywhere
 * writes the chosen material into that one value. The test method walks the loaded databases for
 * three expected classification and material pairs and writes a report.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;

namespace sldtoolboxdata
{
    /// <summary>
    /// Represents the folders and the materials available to this session of the
    /// toolbox.
    /// </summary>
    [Serializable]
    public class SwMaterialsCollection : INotifyPropertyChanged
    {
        /// <summary>
        /// Excluded from serialization along with the event below.
        /// </summary>
        [NonSerialized]
        private ObservableCollection<SwMaterialFolderBase> _folders;

        /// <summary>
        /// Builds the list of folders from the given list of search paths.  These 
        /// folders will hold all the materials and such for the application
        /// </summary>
        /// <param name="sMaterialsPath">Semi-colon separated list of folder paths to search</param>
        public SwMaterialsCollection(string sMaterialsPath, CustomPropertyValue valIn)
        {
            _folders = new ObservableCollection<SwMaterialFolderBase>();
			TbReg regSettings = new TbReg("Material");
			int nCountFav = 0;
			// The Favorites folder is added only when the count entry reads as an int; a count of
			// 0 still adds it, empty.
			if (regSettings.GetIntValue("__NumOfFavs", ref nCountFav))
			{
				SwMaterialFolderFavorites favorites = new SwMaterialFolderFavorites("Favorites", valIn);
				_folders.Add(favorites);
				string sKey;
				string sValue = "";
				string[] sValueArray;
				char[] seperator = {'|'};
				// Entries are numbered from 1, "_FavMaterial1" to "_FavMaterialN", and missing
				// numbers are skipped. Each entry must hold at least one '|', in the form
				// "database|name"; for example, "custom|Balsa" adds Balsa from database custom.
				for (int i = 1; i <= nCountFav; i++)
				{
					sKey = "_FavMaterial" + i.ToString();
					if (regSettings.GetStringValue(sKey, ref sValue))
					{
						sValueArray = sValue.Split(seperator);
						favorites.AddFavorite(sValueArray[0], sValueArray[1]);
					}
				}
			}

            char[] seps = { ';' };
            // Paths are split on ';' without trimming. Segments that are not existing directories,
            // including empty ones, are skipped. Databases follow Favorites in path order, then in
            // the order GetFiles returns.
            foreach (string sPath in sMaterialsPath.Split(seps))
            {
                if (Directory.Exists(sPath))
                {
                    DirectoryInfo di = new DirectoryInfo(sPath);
                    FileInfo[] fileInfo = di.GetFiles("*.sldmat");
                    if (fileInfo != null)
                    {
                        foreach (FileInfo file in fileInfo)
                        {
                            // A file with exactly this name is not loaded; the comparison is
                            // case-sensitive.
                            if (file.Name != "bge test materials.sldmat")
                            _folders.Add(new SwMaterialDatabase(file.FullName, valIn));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Writes a line only on a miss. If both are missing, it reports the material and its
        /// classification. If the classification was found but not the material, it reports only
        /// the material. Nothing is written when both were found.
        /// </summary>
        private void Printtestresults(StreamWriter sw, bool material, bool classification, string mat, string clas)
        {
            if (!material & !classification)
            {
                sw.WriteLine(mat+" and it's classification "+clas+" not found");
            }
            if (classification & !material)
            {
                sw.WriteLine(mat+" not found");
            }
        }
        /// <summary>
        /// Flags accumulate across all databases, so a pair can be met in any file; Favorites is
        /// skipped. The result is true only when all six flags are set. It writes the overall
        /// result, then the flags in the order steel, woods, plastics, balsa, alloy steel, PVC.
        /// </summary>
        internal bool test(StreamWriter sw)
        {
           
            bool issteel = false;
            bool plastics = false;
            bool woods = false;
            bool alloysteel = false;
            bool pvc = false;
            bool balsa = false;
            bool bRetVal;
            
            foreach (SwMaterialFolderBase folder in _folders)
            {
                
                if (folder is SwMaterialDatabase && (folder as SwMaterialDatabase).Classifications != null)
                {
                    foreach (SwMaterialClassification classification in (folder as SwMaterialDatabase).Classifications)
                    {
                       
                        if (classification.Name.ToString() == "Steel")
                        {
                            issteel = true;
                            // Materials is null for a classification without material children, so
                            // an empty collection stands in for iteration.
                            foreach (SwMaterial material in classification.Materials ?? new ObservableCollection<SwMaterial>())
                            {
                                if (material.Name.ToString() == "Alloy Steel")
                                {
                                    alloysteel = true;
                                }
                            }
                        }
                        if (classification.Name.ToString() == "Plastics")
                        {
                            plastics = true;
                            foreach (SwMaterial material in classification.Materials ?? new ObservableCollection<SwMaterial>())
                            {
                                if (material.Name.ToString() == "PVC Rigid")
                                {
                                    pvc = true;
                                }
                            }
                        }
                        if (classification.Name.ToString() == "Woods")
                        {
                            woods = true;
                            foreach (SwMaterial material in classification.Materials ?? new ObservableCollection<SwMaterial>())
                            {
                                if (material.Name.ToString() == "Balsa")
                                {
                                    balsa = true;
                                  
                                }
                            }
                        }
                        
                    }
                    
                }
            }

             Printtestresults(sw, alloysteel, issteel, "Alloy Steel", "Steel");
             Printtestresults(sw, pvc, plastics, "PVC Rigid", "Plastics");
             Printtestresults(sw, balsa, woods, "Balsa", "Woods");  
            bRetVal = false;
            if (issteel && woods && plastics && balsa && alloysteel && pvc)
            {
                bRetVal = true;
            }
            sw.WriteLine(bRetVal.ToString());
            sw.WriteLine(issteel.ToString());
            sw.WriteLine(woods.ToString());
            sw.WriteLine(plastics.ToString());
            sw.WriteLine(balsa.ToString());
            sw.WriteLine(alloysteel.ToString());
            sw.WriteLine(pvc.ToString());
            return bRetVal;
        }
        /// <summary>
        /// Collection of Folders.
        /// </summary>
        public ObservableCollection<SwMaterialFolderBase> Folders
        {
            get { return _folders; }
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }

}
