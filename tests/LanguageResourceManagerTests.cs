/*
 * Checks LanguageResourceManager against the test assembly's Strings resources. SetFormText must
 * reach nested controls, menu drop-down items and grid column headers while leaving a text box's
 * content alone. GetString must give an empty string for a base name with no resources.
 * MethodSupportsLanguage must match a Language attribute only by exact culture name.
 */
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using Geonoesis.WinForm.LanguageManager;
using Xunit;

namespace Geonoesis.WinForm.Tests
{
    public class LanguageResourceManagerTests
    {
        static LanguageResourceManager Manager(string culture) =>
            new LanguageResourceManager("Geonoesis.WinForm.Tests.Strings", typeof(LanguageResourceManagerTests).Assembly, new CultureInfo(culture));

        [Fact]
        public void SetFormText_FillsFormControlsMenusAndColumnsInTheManagersCulture()
        {
            // The "x" placeholders show which texts SetFormText overwrote.
            var form = new Form { Name = "MainForm", Text = "x" };
            var panel = new Panel { Name = "panel" };
            var label = new Label { Name = "label", Text = "x" };
            var textBox = new TextBox { Name = "textBox", Text = "typed" };
            panel.Controls.Add(label);
            panel.Controls.Add(textBox);
            var zoomAllItem = new ToolStripMenuItem { Name = "zoomAllItem" };
            var viewMenu = new ToolStripMenuItem { Name = "viewMenu", Text = "x" };
            viewMenu.DropDownItems.Add(zoomAllItem);
            var menu = new MenuStrip { Name = "menu" };
            menu.Items.Add(viewMenu);
            var grid = new DataGridView { Name = "grid" };
            // The column is looked up by its name, nameColumn, and its HeaderText is the value
            // that gets translated.
            grid.Columns.Add("nameColumn", "x");
            form.Controls.Add(panel);
            form.Controls.Add(menu);
            form.Controls.Add(grid);

            Manager("fr-FR").SetFormText(form);

            Assert.Equal("Principale", form.Text);
            Assert.Equal("Name", label.Text);
            // A text box keeps what was typed, so user input is not replaced by a resource text.
            Assert.Equal("typed", textBox.Text);
            // The placeholder is gone rather than kept, so the form's own text is not a fallback.
            Assert.True(string.IsNullOrEmpty(viewMenu.Text));
            Assert.Equal("Tout voir", zoomAllItem.Text);
            Assert.Equal("Nom", grid.Columns["nameColumn"].HeaderText);
        }

        [Fact]
        public void GetString_IsEmptyWhereTheLookupThrows()
        {
            var missing = new LanguageResourceManager("No.Such.Strings", typeof(LanguageResourceManagerTests).Assembly, new CultureInfo("fr-FR"));

            // The lookup for a base name with no embedded resource fails, and GetString returns ""
            // instead of letting that failure escape.
            Assert.Equal("", missing.GetString("MainForm"));
        }

        /// <summary>
        /// Empty bodies, since only the attributes on these private static methods are read,
        /// through the NonPublic and Static binding flags.
        /// </summary>
        [Language("fr-FR")] static void FrenchFrance() { }
        [Language("fr")] static void French() { }
        static void Untagged() { }

        [Fact]
        public void MethodSupportsLanguage_OnlyForTheExactCultureName()
        {
            var manager = Manager("fr-FR");
            MethodInfo Method(string name) => typeof(LanguageResourceManagerTests).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static);

            Assert.True(manager.MethodSupportsLanguage(Method(nameof(FrenchFrance))));
            // A bare "fr" tag does not match an fr-FR manager, so there is no parent-culture
            // fallback.
            Assert.False(manager.MethodSupportsLanguage(Method(nameof(French))));
            Assert.False(manager.MethodSupportsLanguage(Method(nameof(Untagged))));
        }
    }
}
