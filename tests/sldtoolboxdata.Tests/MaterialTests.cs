/*
 * Builds SwMaterialsCollection from a temporary folder of .sldmat XML files plus favorite settings
 * stored through RegistrySettings, then checks the folder tree it produces and how choosing a
 * material fills a CustomPropertyValue. When a favorite count is set the first folder is the
 * favorites folder, followed by one database per file holding its classifications. Selecting a
 * material writes its database and name into the shared _value, closes the popup and decides which
 * folders stay expanded. The settings and the folder are both released in Dispose.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace sldtoolboxdata.Tests
{
    public class MaterialTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "tbx-" + Guid.NewGuid().ToString("N"));
        private readonly RegistrySettings _settings = new RegistrySettings();
        /// <summary>
        /// The value each chosen material is written into; the collection receives it at
        /// construction.
        /// </summary>
        private readonly CustomPropertyValue _value = new CustomPropertyValue("", "", "", "", 1, 0, null);

        public MaterialTests()
        {
            Directory.CreateDirectory(_folder);
            // metals holds one classification with two materials; plastics nests a Foams
            // classification inside Plastics.
            File.WriteAllText(Path.Combine(_folder, "metals.sldmat"),
                "<materials><classification name=\"Steel\"><material name=\"Alloy Steel\"/><material name=\"Plain Carbon Steel\"/></classification></materials>");
            File.WriteAllText(Path.Combine(_folder, "plastics.sldmat"),
                "<materials><classification name=\"Plastics\"><material name=\"PVC Rigid\"/>"
                + "<classification name=\"Foams\"><material name=\"Foam\"/></classification></classification></materials>");
        }

        public void Dispose()
        {
            _settings.Dispose();
            Directory.Delete(_folder, true);
        }

        private SwMaterialsCollection MaterialsWithOneFavorite()
        {
            // __NumOfFavs gives the count and _FavMaterial1 holds database|material, naming a
            // material that is in neither file.
            _settings.Set("Material", "__NumOfFavs", "1");
            _settings.Set("Material", "_FavMaterial1", "custom|Unobtainium");
            return new SwMaterialsCollection(_folder, _value);
        }

        private static SwMaterialDatabase Database(SwMaterialsCollection materials, string name)
        {
            // Single throws unless exactly one database has the name, so a missing or repeated
            // file fails the test.
            return materials.Folders.OfType<SwMaterialDatabase>().Single(db => db.Name == name);
        }

        [Fact]
        public void TheFilesAndTheFavoriteAreListedAndChoosingAMaterialWritesItToTheValue()
        {
            SwMaterialsCollection materials = MaterialsWithOneFavorite();

            SwMaterialFolderFavorites favorites = Assert.IsType<SwMaterialFolderFavorites>(materials.Folders[0]);
            // Three folders: the favorites folder, then metals and plastics.
            Assert.Equal(3, materials.Folders.Count);
            SwMaterialDatabase metals = Database(materials, "metals");
            SwMaterialClassification steel = Assert.Single(metals.Classifications);
            Assert.Equal("Steel", steel.Name);
            Assert.Equal(new[] { "Alloy Steel", "Plain Carbon Steel" }, steel.Materials.Select(m => m.Name));
            SwMaterialDatabase plastics = Database(materials, "plastics");
            // Nested classifications come out in document order, Plastics then Foams, and Plastics
            // lists only its own direct material.
            Assert.Equal(new[] { "Plastics", "Foams" }, plastics.Classifications.Select(c => c.Name));
            Assert.Equal(new[] { "PVC Rigid" }, plastics.Classifications[0].Materials.Select(m => m.Name));

            // Opened first so the checks below show that a selection closes it.
            _value.PopupOpen = true;
            // Choosing Alloy Steel expands its database and classification only; other databases
            // and the favorites folder collapse.
            steel.Materials[0].IsSelected = true;

            Assert.Equal("metals", _value.MaterialDB);
            Assert.Equal("Alloy Steel", _value.MaterialName);
            Assert.False(_value.PopupOpen);
            Assert.True(metals.IsExpanded);
            Assert.True(steel.IsExpanded);
            Assert.False(plastics.IsExpanded);
            Assert.False(favorites.IsExpanded);
        }

        [Fact]
        public void AFavoriteThatIsInNoFileCanBeChosen()
        {
            SwMaterialsCollection materials = MaterialsWithOneFavorite();
            SwMaterialFolderFavorites favorites = (SwMaterialFolderFavorites)materials.Folders[0];
            // With a favorite present, the favorites folder starts expanded.
            Assert.True(favorites.IsExpanded);

            SwMaterial favorite = Assert.Single(favorites.Favorites);
            // The favorite's stored text is split at the bar into database custom and name; its
            // folder stays expanded while both file databases stay collapsed.
            favorite.IsSelected = true;

            Assert.Equal("custom", _value.MaterialDB);
            Assert.Equal("Unobtainium", _value.MaterialName);
            Assert.True(favorites.IsExpanded);
            Assert.False(Database(materials, "metals").IsExpanded);
            Assert.False(Database(materials, "plastics").IsExpanded);
        }

        [Fact]
        public void WithoutAFavoriteCountThereIsNoFavoritesFolderAndAFileThatIsNotXmlHasNoClassifications()
        {
            // A file of plain text is still listed as a database, with null Classifications.
            File.WriteAllText(Path.Combine(_folder, "broken.sldmat"), "not xml");

            // The path is a semicolon-separated list: the missing folder is passed over and the
            // real one read, and no favorite settings are written in this test.
            SwMaterialsCollection materials = new SwMaterialsCollection(Path.Combine(_folder, "missing") + ";" + _folder, _value);

            Assert.Empty(materials.Folders.OfType<SwMaterialFolderFavorites>());
            // Sorted because the order of the file folders is not part of the check.
            Assert.Equal(new[] { "broken", "metals", "plastics" }, materials.Folders.Select(f => f.Name).OrderBy(n => n));
            Assert.Null(Database(materials, "broken").Classifications);
        }
    }
}
