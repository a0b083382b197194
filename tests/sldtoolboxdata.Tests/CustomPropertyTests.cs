/*
 * Tests custom properties end to end. Each test writes the toolbox tree into a new temporary
 * folder, defines a property through the library, and marks it applied on a folder or file with
 * Apply. It then gives values or a default, saves, and re-initializes to check what the hex bolt's
 * solve offers. Solve gathers the custom-property UI elements as "name: values" and the
 * custom-property config elements as "name=value". The last two tests use CustomPropertyDefinition
 * and CustomPropertyDefinitions directly, without a library.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SolidWorks.Interop.swdocumentmgr;
using sldtoolboxdata;
using Xunit;

namespace sldtoolboxdata.Tests
{
    /// <summary>
    /// Custom properties: added and deleted through IToolboxLibrary, applied to an item through
    /// its CustomProperties as the configuration grid does, given values, saved, and offered by the
    /// solve of the files they apply to.
    /// </summary>
    public class CustomPropertyTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "tbx-" + Guid.NewGuid().ToString("N"));
        private readonly SwDMApplication _app = new SwDMApplication();
        private readonly string _bolt;

        public CustomPropertyTests()
        {
            TestParts.Toolbox(_folder, _app);
            // The full path uses backslashes, like the rest of the library's paths. LoadByFileName
            // accepts both this path and a bare file name.
            _bolt = _folder + "\\ISO\\Bolts\\hex bolt.sldprt";
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private ToolboxLibrary Initialize()
        {
            return TestParts.Initialize(_folder, _app);
        }

        private static void Apply(ToolboxItemBase item, string name)
        {
            // Only applications whose Name matches exactly, including case, are marked applied. If
            // no name matches, the item is left unchanged.
            foreach (CustomPropertyApplication application in item.CustomProperties)
            {
                if (application.Name == name)
                {
                    application.TriStateApplied = true;
                }
            }
        }

        /// <summary>
        /// The custom property elements of a file's solve for a configuration, as "name: values"
        /// and "name=value".
        /// </summary>
        private static List<string> Solve(ToolboxLibrary library, string fileName, string configuration)
        {
            IToolboxFile file = library.LoadByFileName(fileName);
            // The file is loaded from its own Filename before solving, and the first solve then
            // reads the given configuration.
            Assert.Equal(ErrorEnums.eOk, file.Load(file.Filename));
            Assert.Equal(ErrorEnums.eOk, file.ISolver.SolveForGivenConfig(configuration));
            IToolboxSolve solve = file.ISolver.GetSolve(0);
            List<string> found = new List<string>();
            for (int i = 0; i < solve.UiElements.ElementCount; i++)
            {
                IUiElement element = solve.UiElements.GetElement(i);
                if (solve.IsCustomProperty(element.ID))
                {
                    List<string> values = new List<string>();
                    for (int j = 0; j < element.Values.Count; j++)
                    {
                        values.Add(element.Values.GetItem(j).Value);
                    }
                    // Values are joined without spaces, for example "Finish: Zinc,Black". An
                    // element with no values gives "Finish: ".
                    found.Add(element.Description + ": " + string.Join(",", values));
                }
            }
            for (int i = 0; i < solve.ConfigElements.ElementCount; i++)
            {
                IConfigElement element = solve.ConfigElements.GetElement(i);
                if (element.FeatureType == ModelFeatureType.eCustomProperty)
                {
                    found.Add(element.FeatureName + "=" + element.FeatureValue);
                }
            }
            return found;
        }

        [Fact]
        public void ACustomPropertyAppliedToAFolderIsOfferedByTheSolveOfItsFiles()
        {
            ToolboxLibrary library = Initialize();
            Assert.False(library.isToolboxCustomProperty("Finish"));
            Assert.Equal(ErrorEnums.eOk, library.AddCustomProperty("Finish", CustomPropertyType.eChoiceList, true, false, true, false));
            // The lookup ignores case, so "finish" finds "Finish".
            Assert.True(library.isToolboxCustomProperty("finish"));

            // The property is applied to the ISO\Bolts folder, but values are given through the
            // bolt file's path.
            Apply((ToolboxItemBase)library.GetDirectory(_folder + "\\ISO\\Bolts"), "Finish");
            Assert.Equal(ErrorEnums.eOk, library.AddValueToCustomPropetry(_bolt, "Finish", "Zinc", "", "", "", 1, 0));
            Assert.Equal(ErrorEnums.eOk, library.AddValueToCustomPropetry(_bolt, "Finish", "Black", "", "", "", 2, 1));
            // Values are refused for an undefined property name and for a path that names no item.
            Assert.Equal(ErrorEnums.eErrorInvalidArgument, library.AddValueToCustomPropetry(_bolt, "Colour", "Red", "", "", "", 1, 0));
            Assert.Equal(ErrorEnums.eErrorInvalidArgument, library.AddValueToCustomPropetry(_bolt + "x", "Finish", "Red", "", "", "", 3, 2));
            Assert.Equal(ErrorEnums.eOk, library.Save());

            library = Initialize();
            Assert.True(library.isToolboxCustomProperty("Finish"));
            // After reload, the bolt offers both values, and its configuration takes Zinc. The
            // washer sits outside ISO\Bolts and gets nothing.
            Assert.Equal(new[] { "Finish: Zinc,Black", "Finish=Zinc" }, Solve(library, "hex bolt.sldprt", "M8x1.25x30"));
            Assert.Empty(Solve(library, "washer.sldprt", "Washer M8"));
        }

        [Fact]
        public void ADeletedCustomPropertyLeavesItsFiles()
        {
            ToolboxLibrary library = Initialize();
            library.AddCustomProperty("Finish", CustomPropertyType.eChoiceList, true, false, true, false);
            Apply((ToolboxItemBase)library.LoadByFileName(_bolt), "Finish");
            library.AddValueToCustomPropetry(_bolt, "Finish", "Zinc", "", "", "", 1, 0);
            Assert.Equal(ErrorEnums.eOk, library.Save());

            library = Initialize();
            // The delete succeeds although the name is given in capitals.
            Assert.Equal(ErrorEnums.eOk, library.DeleteCustomProperty("FINISH"));
            Assert.Equal(ErrorEnums.eOk, library.Save());

            library = Initialize();
            Assert.False(library.isToolboxCustomProperty("Finish"));
            // The bolt still loads and solves after the delete, but without the custom property.
            Assert.Empty(Solve(library, "hex bolt.sldprt", "M8x1.25x30"));
        }

        [Fact]
        public void AValueGivenBeforeTheCustomPropertyIsAppliedIsKept()
        {
            ToolboxLibrary library = Initialize();
            library.AddCustomProperty("Finish", CustomPropertyType.eChoiceList, true, false, true, false);
            // No Save follows this call. The next Initialize still finds both the definition and
            // the value given on the root folder, as the final assertion shows.
            Assert.Equal(ErrorEnums.eOk, library.AddValueToCustomPropetry(_folder, "Finish", "Zinc", "", "", "", 1, 0));

            library = Initialize();
            Apply((ToolboxItemBase)library.LoadByFileName(_bolt), "Finish");
            Assert.Equal(ErrorEnums.eOk, library.Save());
            Assert.Equal(new[] { "Finish: Zinc", "Finish=Zinc" }, Solve(Initialize(), "hex bolt.sldprt", "M8x1.25x30"));
        }

        [Fact]
        public void ADefaultGivenToAPropertyWithoutValuesIsStoredAsOneValue()
        {
            ToolboxLibrary library = Initialize();
            library.AddCustomProperty("Finish", CustomPropertyType.eInput, true, false, true, false);
            ToolboxItemBase bolts = (ToolboxItemBase)library.GetDirectory(_folder + "\\ISO\\Bolts");
            Apply(bolts, "Finish");
            // Finish is the only property defined, so this sets the default on its application
            // alone.
            foreach (CustomPropertyApplication application in bolts.CustomProperties)
            {
                application.DefaultValue = "Zinc";
            }
            Assert.Equal(ErrorEnums.eOk, library.Save());

            library = Initialize();
            Assert.Equal(new[] { "Finish: Zinc", "Finish=Zinc" }, Solve(library, "hex bolt.sldprt", "M8x1.25x30"));
            List<string> stored = new List<string>();
            // The default, given on the folder, is read back from the bolt file's own applications
            // as one stored value.
            foreach (CustomPropertyApplication application in ((ToolboxItemBase)library.LoadByFileName(_bolt)).CustomProperties)
            {
                foreach (CustomPropertyValue value in application.Values)
                {
                    stored.Add(application.Name + "=" + value.Value);
                }
            }
            Assert.Equal(new[] { "Finish=Zinc" }, stored);
        }

        [Fact]
        public void AChoiceListWithoutValuesLeavesTheSolveWorking()
        {
            ToolboxLibrary library = Initialize();
            library.AddCustomProperty("Finish", CustomPropertyType.eChoiceList, true, false, true, false);
            Apply((ToolboxItemBase)library.LoadByFileName(_bolt), "Finish");
            Assert.Equal(ErrorEnums.eOk, library.Save());
            // A choice list with no values still solves, giving an empty value list and an empty
            // configuration value.
            Assert.Equal(new[] { "Finish: ", "Finish=" }, Solve(Initialize(), "hex bolt.sldprt", "M8x1.25x30"));
        }

        [Fact]
        public void ValuesKeepOneDefaultAddNoBlankRowUnaskedAndOpenTheRowAfterTheLastFilledOne()
        {
            CustomPropertyDefinition finish = new CustomPropertyDefinition("Finish", CustomPropertyType.eChoiceList, true, false, true, false, Guid.NewGuid());
            CustomPropertyValue zinc = finish.AddCustomPropertyValue("Zinc", "", "", "", 1, 0);
            zinc.Default = true;
            finish.AddCustomPropertyValue("Black", "", "", "", 2, 1);
            // the default moves to Black and stays there when Zinc comes back
            zinc.Enabled = false;
            zinc.Enabled = true;
            Assert.Equal("Black", finish.DefaultValue);

            // blank rows are off
            finish.RemoveCustomPropertyValue(zinc);
            // Removing Zinc leaves only Black, with no blank row added in its place.
            Assert.Equal(new[] { "Black" }, finish.Values.Select(value => value.Value));

            CustomPropertyValue first = finish.AddCustomPropertyValue("", "", "", "", 3, 1);
            CustomPropertyValue second = finish.AddCustomPropertyValue("", "", "", "", 4, 2);
            // Only the blank row directly after Black, the last filled row, can be enabled.
            Assert.True(first.CanRowbeEnabled);
            Assert.False(second.CanRowbeEnabled);
        }

        [Fact]
        public void DefinitionsAreFoundByTheirIdentityAndAnEmptySetEnumerates()
        {
            CustomPropertyDefinition finish = new CustomPropertyDefinition();
            HashSet<CustomPropertyDefinition> set = new HashSet<CustomPropertyDefinition> { finish };
            // The clone is found in the set, and so is the original after renaming. Equality and
            // hashing therefore follow something other than Name that the clone shares with the
            // original.
            Assert.Contains((CustomPropertyDefinition)finish.Clone(), set);
            finish.Name = "Finish";
            Assert.Contains(finish, set);
            // An empty definitions collection enumerates nothing and does not throw.
            Assert.Empty(new CustomPropertyDefinitions());
        }
    }
}
