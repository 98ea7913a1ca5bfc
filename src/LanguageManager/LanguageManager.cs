/*
 * Localises Windows Forms text from resources keyed by control name. LanguageResourceManager looks
 * up strings in a single culture. SetFormText walks the form and its control tree, writing the
 * looked-up text into each named control, each nested menu item of a menu strip and each grid
 * column header. LanguageAttribute tags classes or methods with a culture name, so
 * MethodSupportsLanguage can tell whether a method matches the current culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Geonoesis.WinForm.LanguageManager
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class LanguageAttribute : Attribute
    {
        public LanguageAttribute(string nameCode) => NameCode = nameCode;

        public string NameCode { get; }
    }

    public class LanguageResourceManager : System.Resources.ResourceManager
    {
        private CultureInfo _culture;

        /// <summary>
        /// A null culture falls back to the current thread culture, so every lookup has a culture
        /// to use.
        /// </summary>
        public CultureInfo Culture { get => _culture; set => _culture = value ?? CultureInfo.CurrentCulture; }

        public LanguageResourceManager(string resourceFile, Assembly executingAssembly, CultureInfo culture) : base(resourceFile, executingAssembly)
        {
            Culture = culture ?? CultureInfo.CurrentCulture;
            // Resource keys are matched regardless of case, so a control named okButton finds an
            // OkButton entry.
            IgnoreCase = true;
        }

        public override string GetString(string entryName)
        {
            try
            {
                // Any exception during lookup yields an empty string, so a failed lookup blanks
                // the target text instead of throwing.
                return base.GetString(entryName, Culture);
            }
            catch
            {
                return string.Empty;
            }
        }

        public void SetFormText(Form form)
        {
            WinFormTextSetter.SetText(form, this);
        }

        public bool MethodSupportsLanguage(MethodInfo method)
        {
            var attribute = (LanguageAttribute)Attribute.GetCustomAttribute(method, typeof(LanguageAttribute));
            if (attribute == null)
            {
                return false;
            }
            else
            {
                // The comparison with the culture name is exact and case-sensitive, so an
                // attribute of en-US matches only that culture and not en or en-GB.
                return attribute.NameCode.Equals(Culture.Name);
            }
        }
    }

    static class WinFormTextSetter
    {
        internal static void SetText(Form form, LanguageResourceManager rm)
        {
            // The form itself is included, so its caption is localised too; controls with no name
            // are left unchanged.
            foreach (Control c in GetAllControls(form).Where(c => !string.IsNullOrEmpty(c.Name)))
            {
                if (c is TextBoxBase)
                {
                    // Text boxes are skipped so that text the user has entered is not overwritten
                    // by resource text.
                    continue;
                }
                else if (c is MenuStrip ms)
                {
                    // The menu strip's own Text is not set; only its menu items are.
                    SetMenuItemText(ms, rm);
                }
                else if (c is DataGridView gv)
                {
                    SetGridColumnText(gv, rm);
                }
                else
                {
                    c.Text = rm.GetString(c.Name);
                }
            }
        }

        /// <summary>
        /// This recurses depth-first through the child controls, starting with the given control.
        /// </summary>
        private static List<Control> GetAllControls(Control start)
        {
            var ret = new List<Control> { start };

            foreach (Control child in start.Controls)
            {
                ret.Add(child);
                if (child.HasChildren)
                {
                    ret.AddRange(GetAllControls(child));
                }

            }

            return ret;
        }

        private static void SetMenuItemText(MenuStrip strip, LanguageResourceManager rm)
        {
            foreach (var item in GetToolStripMenuItems(strip))
            {
                item.Text = rm.GetString(item.Name);
            }
        }

        private static List<ToolStripMenuItem> GetToolStripMenuItems(MenuStrip strip)
        {
            var menuItems = new List<ToolStripMenuItem>();

            // Only ToolStripMenuItem entries are visited; separators, other item types and
            // anything nested under them are skipped.
            foreach (var item in strip.Items.OfType<ToolStripMenuItem>())
            {
                PopulateToolStripItemList(item, menuItems);
            }

            return menuItems;
        }

        private static List<ToolStripMenuItem> PopulateToolStripItemList(ToolStripMenuItem item, List<ToolStripMenuItem> items)
        {
            items.Add(item);

            foreach (var nestedItem in item.DropDownItems.OfType<ToolStripMenuItem>())
            {
                PopulateToolStripItemList(nestedItem, items);
            }

            return items;
        }

        private static void SetGridColumnText(DataGridView grid, LanguageResourceManager rm)
        {
            foreach (DataGridViewColumn column in grid.Columns)
            {
                // Only the header text changes, and the column name serves as the resource key.
                column.HeaderText = rm.GetString(column.Name);
            }
        }
    }
}
