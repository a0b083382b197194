using System;
using System.Data;
using System.IO;
using SolidWorks.Interop.swdocumentmgr;
using sldtoolboxdata;
using Xunit;

namespace sldtoolboxdata.Tests
{
    /// <summary>
    /// The fixture parts: the toolbox data of an ISO hex bolt (sizes M6, M8, M10, each with three
    /// lengths) and of a plain washer (inside and outside diameters), written into stand-in part
    /// files through ToolboxStorage as ToolboxFile.Save writes them, and a part without toolbox
    /// data.
    /// Bolt rules: 1 Size (the controller, base size 502), 2 Thread Size (501, the full size, e.g.
    /// "M8x1.25"), 3 Length (24), 4 Thread Diameter (601), 998 Comment, 999 Configuration Name
    /// ("M8x1.25x30"), 1000 Base Designation ("ISO 4017 - M8x1.25"), 1001 Designation
    /// ("ISO 4017 - M8x1.25x30").
    /// Washer rules: 1 Size (the controller, 501), 2 Inside Diameter (601), 3 Outside Diameter
    /// (602), 998 Comment, 999 Configuration Name ("Washer M8").
    /// </summary>
    public static class TestParts
    {
        public static readonly string[] BoltSizes = { "M6", "M8", "M10" };
        public static readonly string[] BoltLengths = { "20,25,30", "20,30,40", "30,40,50" };
        public static readonly string[] BoltThreads = { "M6x1,6,1", "M8x1.25,8,1.25", "M10x1.5,10,1.5" };
        public static readonly string[] WasherSizes = { "M6,6.4,12", "M8,8.4,16", "M10,10.5,20" };

        /// <summary>
        /// Writes the bolt into a new part file.
        /// </summary>
        public static void Bolt(string path, SwDMApplication app)
        {
            Write(path, app, BoltData(), null);
        }

        /// <summary>
        /// Writes the washer into a new part file.
        /// </summary>
        public static void Washer(string path, SwDMApplication app)
        {
            Write(path, app, WasherData(), null);
        }

        /// <summary>
        /// A part file with one configuration and no toolbox data.
        /// </summary>
        public static void PartWithoutToolboxData(string path)
        {
            SwDMApplication.CreatePart(path, "Default");
        }

        /// <summary>
        /// A toolbox folder of two standards: ISO\Bolts\hex bolt.sldprt (the bolt),
        /// ISO\Bolts\plain.sldprt (no toolbox data), ISO\Washers\washer.sldprt (the washer) and
        /// DIN\Bolts\din 933.sldprt (a disabled bolt titled "Hex Bolt DIN 933" with the ISO
        /// bolt's part number id).
        /// </summary>
        public static void Toolbox(string folder, SwDMApplication app)
        {
            Directory.CreateDirectory(Path.Combine(folder, "ISO", "Bolts"));
            Directory.CreateDirectory(Path.Combine(folder, "ISO", "Washers"));
            Directory.CreateDirectory(Path.Combine(folder, "DIN", "Bolts"));
            Bolt(Path.Combine(folder, "ISO", "Bolts", "hex bolt.sldprt"), app);
            PartWithoutToolboxData(Path.Combine(folder, "ISO", "Bolts", "plain.sldprt"));
            Washer(Path.Combine(folder, "ISO", "Washers", "washer.sldprt"), app);
            DataSet din = BoltData();
            SetProperty(din, "TBOX_Title", "Hex Bolt DIN 933");
            SetProperty(din, "TBOX_Enabled", "No");
            Write(Path.Combine(folder, "DIN", "Bolts", "din 933.sldprt"), app, din, null);
        }

        /// <summary>
        /// Sets the value of a row of the properties table.
        /// </summary>
        public static void SetProperty(DataSet data, string name, string value)
        {
            data.Tables["properties"].Select("name = '" + name + "'")[0]["value"] = value;
        }

        /// <summary>
        /// Creates the part file with the given configurations ("Default" when none are given) and
        /// writes the toolbox data (and the custom property definitions, when given) into it
        /// through ToolboxStorage.
        /// </summary>
        public static void Write(string path, SwDMApplication app, DataSet data, CustomPropertyDefinitions customProperties, params string[] configurations)
        {
            SwDMApplication.CreatePart(path, configurations.Length == 0 ? new[] { "Default" } : configurations);
            using (ToolboxStorage storage = new ToolboxStorage(path))
            {
                storage.setDocManager(app);
                Check(storage.WriteDataset(ref data), storage);
                if (customProperties != null)
                {
                    Check(storage.WriteCustomProperties(ref customProperties), storage);
                }
            }
        }

        /// <summary>
        /// A library initialized on the folder with the application handed in, as a caller does.
        /// </summary>
        public static ToolboxLibrary Initialize(string folder, SwDMApplication app)
        {
            ToolboxLibrary library = new ToolboxLibrary();
            library.setDocManager(app);
            Assert.Equal(ErrorEnums.eOk, library.Initialize(folder));
            return library;
        }

        /// <summary>
        /// Loads a part with its solver, as the library does.
        /// </summary>
        public static ToolboxFile Load(string path, SwDMApplication app)
        {
            ToolboxFile file = new ToolboxFile();
            file.setDocManager(app);
            ErrorEnums err = file.Load(path);
            if (err != ErrorEnums.eOk)
            {
                throw new InvalidOperationException("Load " + path + ": " + err + " " + file.ErrorMessage);
            }
            return file;
        }

        public static DataSet BoltData()
        {
            DataSet ds = NewData("Hex Bolt ISO 4017", "TEST_HEXBOLT_PN", ToolboxComponentType.Bolt);
            DataTable config = ds.Tables["config"];
            AddRule(config, 1, "Size", "STRING_COMBO", true, "", "bolt_size", "{[size]}", "", "", "502");
            AddRule(config, 2, "Thread Size", "HIDDEN", false, "", "bolt_data_thrd", "{[full_size]}", "[size=<1>]", "", "501");
            AddRule(config, 3, "Length", "NUMERIC_COMBO", false, "Length@Boss-Extrude1", "bolt_length", "{[length]}", "[size=<1>]", "cdbl(length)", "24");
            AddRule(config, 4, "Thread Diameter", "HIDDEN", false, "D1@Sketch1", "bolt_data_thrd", "{[thd_dia]}", "[size=<1>]", "", "601");
            AddCommentAndConfigName(config, "{<Grid2>x<Grid3>}");
            AddRule(config, 1000, "Base Designation", "HIDDEN", false, "", "", "{ISO 4017 - <Grid2>}", "", "", "");
            AddRule(config, 1001, "Designation", "DISABLED", false, "", "", "{ISO 4017 - <Grid2>x<Grid3>}", "", "", "");

            DataTable sizes = AddTable(ds, "bolt_size", "size");
            DataTable lengths = AddTable(ds, "bolt_length", "size", "length");
            DataTable threads = AddTable(ds, "bolt_data_thrd", "size", "full_size", "thd_dia", "advance");
            for (int i = 0; i < BoltSizes.Length; i++)
            {
                AddRow(sizes, BoltSizes[i]);
                foreach (string length in BoltLengths[i].Split(','))
                {
                    AddRow(lengths, BoltSizes[i], length);
                }
                string[] thread = BoltThreads[i].Split(',');
                AddRow(threads, BoltSizes[i], thread[0], thread[1], thread[2]);
            }
            return ds;
        }

        public static DataSet WasherData()
        {
            DataSet ds = NewData("Plain Washer ISO 7089", "TEST_WASHER_PN", ToolboxComponentType.Washer);
            DataTable config = ds.Tables["config"];
            AddRule(config, 1, "Size", "STRING_COMBO", true, "", "washer_size", "{[size]}", "", "", "501");
            AddRule(config, 2, "Inside Diameter", "HIDDEN", false, "D1@Sketch1", "washer_size", "{[id]}", "[size=<1>]", "", "601");
            AddRule(config, 3, "Outside Diameter", "HIDDEN", false, "D2@Sketch1", "washer_size", "{[od]}", "[size=<1>]", "", "602");
            AddCommentAndConfigName(config, "{Washer <Grid1>}");

            DataTable sizes = AddTable(ds, "washer_size", "size", "id", "od");
            foreach (string size in WasherSizes)
            {
                AddRow(sizes, size.Split(','));
            }
            return ds;
        }

        /// <summary>
        /// The properties, an empty config table with CreateUserFile's columns, and an empty
        /// partnumbers table.
        /// </summary>
        private static DataSet NewData(string title, string partNumberId, ToolboxComponentType type)
        {
            DataSet ds = new DataSet("toolbox");
            DataTable properties = ds.Tables.Add("properties");
            properties.Columns.Add("name");
            properties.Columns.Add("value");
            properties.Rows.Add("TBOX_Title", title);
            properties.Rows.Add("TBOX_Enabled", "Yes");
            properties.Rows.Add("TBOX_PartNumberID", partNumberId);
            properties.Rows.Add("TBOX_ComponentType", ((int)type).ToString());
            properties.Rows.Add("TBOX_BaseStandard", "ISO");
            properties.Rows.Add("TBOX_Unit", "MM");

            DataTable config = ds.Tables.Add("config");
            config.Columns.Add("Grid_Item_Number", typeof(int));
            config.Columns.Add("Grid_Item_Name");
            config.Columns.Add("Grid_Item_Type");
            config.Columns.Add("Controller", typeof(bool));
            config.Columns.Add("Dimension");
            config.Columns.Add("NoUnitConversion", typeof(bool));
            config.Columns.Add("AltDataSource");
            config.Columns.Add("ValueList");
            config.Columns.Add("RelationField");
            config.Columns.Add("OnFeatures");
            config.Columns.Add("OffFeatures");
            config.Columns.Add("OrderBy");
            config.Columns.Add("ParameterID");

            DataTable partNumbers = ds.Tables.Add("partnumbers");
            foreach (string column in new[] { "part_number", "part_description", "cfg_name", "grid_values" })
            {
                partNumbers.Columns.Add(column);
            }
            return ds;
        }

        private static void AddCommentAndConfigName(DataTable config, string configNameValueList)
        {
            AddRule(config, 998, "Comment", "EDIT", false, "", "", "", "", "", "");
            AddRule(config, 999, "Configuration Name", "HIDDEN", false, "", "", configNameValueList, "", "", "999");
        }

        private static void AddRule(DataTable config, int id, string name, string type, bool controller, string dimension,
            string table, string valueList, string relation, string orderBy, string parameterId)
        {
            config.Rows.Add(id, name, type, controller, dimension, false, table, valueList, relation, "", "", orderBy, parameterId);
        }

        /// <summary>
        /// A data table of text columns and a boolean Enabled column.
        /// </summary>
        private static DataTable AddTable(DataSet ds, string name, params string[] columns)
        {
            DataTable table = ds.Tables.Add(name);
            foreach (string column in columns)
            {
                table.Columns.Add(column);
            }
            table.Columns.Add("Enabled", typeof(bool));
            return table;
        }

        private static void AddRow(DataTable table, params string[] values)
        {
            DataRow row = table.NewRow();
            for (int i = 0; i < values.Length; i++)
            {
                row[i] = values[i];
            }
            row["Enabled"] = true;
            table.Rows.Add(row);
        }

        private static void Check(ErrorEnums err, ToolboxStorage storage)
        {
            if (err != ErrorEnums.eOk)
            {
                throw new InvalidOperationException("ToolboxStorage: " + err + " " + storage.ErrorMessage);
            }
        }
    }
}
