/*
 * Writes a hex bolt's toolbox dataset into a part inside a new temp folder, opens that folder as a
 * library, prints its tree, looks the bolt up by part number id, and solves it first for all
 * configurations and then for size M8. Each library result goes through Check, which turns
 * anything but eOk into an InvalidOperationException; Main prints that message and returns 1, and
 * otherwise returns 0. The dataset is written and its storage disposed before the library is
 * initialized on the folder, and the finally block removes the folder.
 */
using System;
using System.Data;
using System.IO;
using SolidWorks.Interop.swdocumentmgr;
using sldtoolboxdata;

namespace example
{
    /// <summary>
    /// Builds a small toolbox folder (ISO\Bolts\hex bolt.sldprt) in a temp folder, initializes a
    /// library on it with the stand-in document manager, prints the tree, finds the bolt by its
    /// part number id, prints its title, its configuration names and whether its part holds
    /// toolbox data, and solves it for one size.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The GUID in "N" format is 32 hex digits with no dashes, so each run gets a folder of
            // its own.
            string folder = Path.Combine(Path.GetTempPath(), "toolbox-example-" + Guid.NewGuid().ToString("N"));
            try
            {
                // A caller holding a document manager licence hands its application in.
                SwDMApplication app = new SwDMApplication();
                string bolt = Path.Combine(folder, "ISO", "Bolts", "hex bolt.sldprt");
                // One call creates the temp root and both the ISO and Bolts levels beneath it; the
                // root is the folder later given to Initialize.
                Directory.CreateDirectory(Path.GetDirectoryName(bolt));
                SwDMApplication.CreatePart(bolt, "Default");
                // The using block disposes the storage before Initialize reads the folder.
                using (ToolboxStorage storage = new ToolboxStorage(bolt))
                {
                    storage.setDocManager(app);
                    DataSet data = BoltData();
                    Check(storage.WriteDataset(ref data), "write " + bolt);
                }

                ToolboxLibrary library = new ToolboxLibrary();
                library.setDocManager(app);
                Check(library.Initialize(folder), "Initialize " + folder);
                Print(library.IToolboxDirectory, "");

                IToolboxFile file;
                // Check throws on any result but eOk, so the lines below run only after the lookup
                // succeeded.
                Check(library.LoadByPartNumberIDSafe("EXAMPLE_HEXBOLT_PN", out file), "find EXAMPLE_HEXBOLT_PN");
                string title;
                file.GetTitle(out title);
                // Solver and CustomConfigNames are reached only through the class; a different
                // implementation would raise InvalidCastException, which the catch below does not
                // handle, though the finally still runs.
                ToolboxFile toolboxFile = (ToolboxFile)file;
                Check(toolboxFile.Solver.SolveAllConfigs(null, null), "solve all configurations");
                Console.WriteLine("EXAMPLE_HEXBOLT_PN: " + title + ", configurations: " + string.Join(", ", toolboxFile.CustomConfigNames.DefaultConfigNameList));
                Console.WriteLine("Toolbox data in the part: " + file.HasDocMgrDataset);

                // M8 is one of the two enabled rows of bolt_size written by BoltData.
                Check(file.ISolver.SolveForSize("M8"), "solve for M8");
                Console.WriteLine("Solved for M8: " + file.ISolver.GetSolve(0).ConfigElements.ConfigName);
                return 0;
            }
            catch (InvalidOperationException e)
            {
                // The message is the step name plus the error code, for example "solve for M8: "
                // followed by the enum name.
                Console.WriteLine(e.Message);
                return 1;
            }
            finally
            {
                // The check covers an exception thrown before the folder was created.
                if (Directory.Exists(folder))
                {
                    // Recursive delete removes the ISO subtree and the part with it.
                    Directory.Delete(folder, true);
                }
            }
        }

        /// <summary>
        /// Prints a folder's title with a trailing backslash, then recurses into its subfolders two
        /// spaces deeper, then lists its files at that same depth, so at each level folders come
        /// before files; a null collection counts as empty.
        /// </summary>
        private static void Print(IToolboxDirectory directory, string indent)
        {
            string title;
            directory.GetTitle(out title);
            Console.WriteLine(indent + title + "\\");
            IToolboxDirectories directories = directory.Directories;
            for (int i = 0; directories != null && i < directories.ElementCount; i++)
            {
                Print(directories.GetElement(i), indent + "  ");
            }
            IToolboxFiles files = directory.ToolboxFiles;
            for (int i = 0; files != null && i < files.ElementCount; i++)
            {
                files.GetElement(i).GetTitle(out title);
                Console.WriteLine(indent + "  " + title);
            }
        }

        /// <summary>
        /// The toolbox data of a hex bolt: rule 1 the size (the controller), 2 the length for the
        /// size, 998 the comment and 999 the configuration name, with their data tables.
        /// </summary>
        private static DataSet BoltData()
        {
            DataSet ds = new DataSet("toolbox");
            DataTable properties = ds.Tables.Add("properties");
            properties.Columns.Add("name");
            properties.Columns.Add("value");
            properties.Rows.Add("TBOX_Title", "Hex Bolt ISO 4017");
            properties.Rows.Add("TBOX_Enabled", "Yes");
            properties.Rows.Add("TBOX_PartNumberID", "EXAMPLE_HEXBOLT_PN");
            // The component type is stored as its integer value in text.
            properties.Rows.Add("TBOX_ComponentType", ((int)ToolboxComponentType.Bolt).ToString());
            properties.Rows.Add("TBOX_Unit", "MM");

            DataTable config = ds.Tables.Add("config");
            // The config table ends with 13 columns, so each row below passes 13 values in column
            // order, with bools for Controller and NoUnitConversion.
            config.Columns.Add("Grid_Item_Number", typeof(int));
            foreach (string column in new[] { "Grid_Item_Name", "Grid_Item_Type", "Controller", "Dimension", "NoUnitConversion",
                "AltDataSource", "ValueList", "RelationField", "OnFeatures", "OffFeatures", "OrderBy", "ParameterID" })
            {
                config.Columns.Add(column, column == "Controller" || column == "NoUnitConversion" ? typeof(bool) : typeof(string));
            }
            config.Rows.Add(1, "Size", "STRING_COMBO", true, "", false, "bolt_size", "{[size]}", "", "", "", "", "501");
            // Length draws its values from bolt_length, whose size column repeats the sizes of
            // bolt_size.
            config.Rows.Add(2, "Length", "NUMERIC_COMBO", false, "", false, "bolt_length", "{[length]}", "[size=<1>]", "", "", "cdbl(length)", "24");
            config.Rows.Add(998, "Comment", "EDIT", false, "", false, "", "", "", "", "", "", "");
            config.Rows.Add(999, "Configuration Name", "HIDDEN", false, "", false, "", "{<Grid1>x<Grid2>}", "", "", "", "", "999");

            DataTable sizes = ds.Tables.Add("bolt_size");
            sizes.Columns.Add("size");
            sizes.Columns.Add("Enabled", typeof(bool));
            DataTable lengths = ds.Tables.Add("bolt_length");
            lengths.Columns.Add("size");
            lengths.Columns.Add("length");
            lengths.Columns.Add("Enabled", typeof(bool));
            // This yields 2 size rows and 4 length rows (M6 and M8, each with 20 and 30), all
            // enabled.
            foreach (string size in new[] { "M6", "M8" })
            {
                sizes.Rows.Add(size, true);
                foreach (string length in new[] { "20", "30" })
                {
                    lengths.Rows.Add(size, length, true);
                }
            }
            return ds;
        }

        private static void Check(ErrorEnums result, string what)
        {
            // Any code but eOk stops the example, with the step name in the exception message.
            if (result != ErrorEnums.eOk)
            {
                throw new InvalidOperationException(what + ": " + result);
            }
        }
    }
}
