/*
 * Builds a form with a docked zoomable picture box and a View menu whose one item zooms to fit. It
 * loads the image named by the first argument and marks it with two points joined by a red line.
 * It then sets the form's texts for the chosen culture and runs the message loop, echoing zoom and
 * point-move events to the console.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Geonoesis.WinForm.Controls;
using Geonoesis.WinForm.Drawing;
using Geonoesis.WinForm.LanguageManager;
using Point = Geonoesis.WinForm.Drawing.Point;

namespace Example
{
    /// <summary>
    /// Shows IMAGE in a ZoomablePictureBox with two marker points and a line, and fills the form's
    /// texts from Strings.resx in CULTURE.
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            // With no image path there is nothing to show, so the program prints usage and exits
            // with code 1.
            if (args.Length == 0)
            {
                Console.WriteLine("usage: mono Example.exe IMAGE [CULTURE]");
                return 1;
            }

            var box = new ZoomablePictureBox { Dock = DockStyle.Fill };
            // Menu items get a Name but no Text, because SetFormText fills their texts under these
            // names.
            var zoomAllItem = new ToolStripMenuItem { Name = "zoomAllItem" };
            zoomAllItem.Click += (s, e) => box.ZoomAll();
            var viewMenu = new ToolStripMenuItem { Name = "viewMenu" };
            viewMenu.DropDownItems.Add(zoomAllItem);
            var menu = new MenuStrip { Name = "menu" };
            menu.Items.Add(viewMenu);
            var form = new Form { Name = "MainForm", ClientSize = new Size(640, 480) };
            form.Controls.Add(box);
            // Added after the box, so WinForms docks the menu first at the top and the Fill box
            // takes the space below it.
            form.Controls.Add(menu);

            box.ZoomChanged += (s, e) => Console.WriteLine("zoom " + e.ZoomInfo.ToString());
            box.PointsChanged += (s, e, point) => Console.WriteLine("moved " + point.Name + " to " + point.PointF);

            // Setting Image clears the points and lines, so they are added after it.
            box.Image = Image.FromFile(args[0]);
            // Point positions are in image pixels with integer division, so an 800x600 image puts
            // Start at (200,150) and End at (600,450).
            var width = box.Image.Width;
            var height = box.Image.Height;
            var start = new Point(width / 4, height / 4, SystemIcons.Information, AnchorPoint.BottomCenter) { Name = "Start" };
            var end = new Point(width * 3 / 4, height * 3 / 4, SystemIcons.Warning, AnchorPoint.MiddleCenter) { Name = "End", IsLocked = true };
            box.Points.Add(start);
            box.Points.Add(end);
            // PointF is a struct, so the line keeps these coordinates even when Start is dragged
            // elsewhere.
            box.Lines.Add(new Line { StartPoint = start.PointF, EndPoint = end.PointF, Pen = new Pen(Color.Red, 2), Label = "Start - End" });

            // An optional second argument such as fr-FR picks the culture; an unknown name makes
            // CultureInfo throw.
            var culture = args.Length > 1 ? new CultureInfo(args[1]) : CultureInfo.CurrentCulture;
            new LanguageResourceManager("Example.Strings", typeof(Program).Assembly, culture).SetFormText(form);

            Application.Run(form);
            return 0;
        }
    }
}
