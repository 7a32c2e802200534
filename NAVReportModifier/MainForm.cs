/*
 * Windows Forms window that drives one conversion. Choosing a file, or changing the NAV version,
 * builds a new Report from the path and version and shows its ID and title. Convert then takes the
 * last report read, checks that the new ID is numeric and asks for an output path. It calls
 * EnableZetadocs and finally shows the report's status and any errors. The report field is the
 * only state shared between reading and converting, so a file must be read before Convert does
 * anything.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace NAVReportModifier
{
    /// <summary>
    /// Main window: choose a report and its NAV version, then write a copy with Zetadocs enabled
    /// </summary>
    public class MainForm : Form
    {
        private TextBox reportFile;
        private ComboBox navVersion;
        private Label reportInfo;
        private TextBox newID;
        private TextBox newTitle;
        private Label status;
        /// <summary>
        /// Null until the first read of a chosen file; replaced on every read.
        /// </summary>
        private Report report;

        public MainForm()
        {
            this.Text = VersionInfo.Application + " " + VersionInfo.AppVersion;
            this.ClientSize = new Size(560, 270);

            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem help = new ToolStripMenuItem("Help");
            help.DropDownItems.Add("README", null, new EventHandler(this.ShowReadme));
            menu.Items.Add(help);
            this.Controls.Add(menu);
            this.MainMenuStrip = menu;

            this.reportFile = new TextBox();
            this.reportFile.ReadOnly = true;
            this.AddRow(0, "Report file", this.reportFile);
            Button browse = new Button();
            browse.Text = "Browse...";
            // AddRow puts row 0's box at x 120 to 450 and y 40, so Browse sits just to its right
            // on the same line.
            browse.SetBounds(460, 40, 90, 24);
            browse.Click += new EventHandler(this.ChooseReport);
            this.Controls.Add(browse);

            this.navVersion = new ComboBox();
            this.navVersion.DropDownStyle = ComboBoxStyle.DropDownList;
            foreach (Constants.NavVersionNumber version in Enum.GetValues(typeof(Constants.NavVersionNumber)))
            {
                this.navVersion.Items.Add(version);
            }
            // Set before SelectedIndexChanged is attached, so building the window starts no read.
            this.navVersion.SelectedIndex = 0;
            // Changing the version rereads the chosen file as that version.
            this.navVersion.SelectedIndexChanged += new EventHandler(this.ReadReport);
            this.AddRow(1, "NAV version", this.navVersion);

            this.reportInfo = new Label();
            this.AddRow(2, "Report", this.reportInfo);
            this.newID = new TextBox();
            this.AddRow(3, "New ID", this.newID);
            this.newTitle = new TextBox();
            this.AddRow(4, "New title", this.newTitle);

            Button convert = new Button();
            convert.Text = "Convert...";
            // Takes the place of row 5, which AddRow never fills: row 4 ends at y 192 and row 6
            // starts at y 232.
            convert.SetBounds(120, 190, 120, 26);
            convert.Click += new EventHandler(this.ConvertReport);
            this.Controls.Add(convert);

            this.status = new Label();
            this.AddRow(6, "Status", this.status);
        }

        /// <summary>
        /// Add a captioned control on the given row
        /// </summary>
        private void AddRow(int row, string caption, Control control)
        {
            Label label = new Label();
            label.Text = caption;
            // The caption sits 3 px below its control; for row 2, the label is at y 107 and the
            // box at y 104.
            label.SetBounds(10, 43 + row * 32, 105, 20);
            control.SetBounds(120, 40 + row * 32, 330, 24);
            this.Controls.Add(label);
            this.Controls.Add(control);
        }

        private void ChooseReport(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "NAV report exported as text (*.txt)|*.txt|All files (*.*)|*.*";
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                this.reportFile.Text = dialog.FileName;
                // Reads the new file at once, with whichever version is selected.
                this.ReadReport(sender, e);
            }
        }

        /// <summary>
        /// Show the ID and title of the chosen report
        /// </summary>
        private void ReadReport(object sender, EventArgs e)
        {
            // Reached when the version changes before any file is chosen; report then stays as it
            // was.
            if (this.reportFile.Text == string.Empty)
            {
                return;
            }

            long id;
            string title;
            // Assigned before GetBasicInfo runs, so a failed read also replaces the previous
            // report.
            this.report = new Report(this.reportFile.Text, (Constants.NavVersionNumber)this.navVersion.SelectedItem);
            // Clears the status left by an earlier conversion.
            this.status.Text = string.Empty;
            if (this.report.GetBasicInfo(out id, out title))
            {
                this.reportInfo.Text = id + " " + title;
            }
            else
            {
                this.reportInfo.Text = string.Empty;
                MessageBox.Show(this, "The report could not be read as a " + this.navVersion.SelectedItem + " report, or its table is not listed (Help > README).", this.Text);
            }
        }

        /// <summary>
        /// Write the converted report and show its status and errors
        /// </summary>
        private void ConvertReport(object sender, EventArgs e)
        {
            long id;
            if (this.report == null)
            {
                MessageBox.Show(this, "Choose a report first.", this.Text);
                return;
            }

            // TryParse fails on an empty box, non-digits such as "12a", or a value outside the
            // long range; the title is not checked.
            if (!long.TryParse(this.newID.Text, out id))
            {
                MessageBox.Show(this, "The new ID must be a whole number.", this.Text);
                return;
            }

            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "NAV report as text (*.txt)|*.txt";
            // Cancelling writes nothing and leaves the status as it was.
            if (dialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            // Status and Errors are read only after EnableZetadocs has written the file.
            this.report.EnableZetadocs(id, this.newTitle.Text, dialog.FileName);
            this.status.Text = this.report.Status.ToString();
            if (this.report.Errors.Count > 0)
            {
                // ToArray(typeof(string)) yields the string[] that string.Join takes, so all
                // errors show in one box, one per line.
                MessageBox.Show(this, string.Join(Environment.NewLine, (string[])this.report.Errors.ToArray(typeof(string))), this.Text);
            }
        }

        /// <summary>
        /// Show the README shipped next to the program
        /// </summary>
        private void ShowReadme(object sender, EventArgs e)
        {
            Form readme = new Form();
            readme.Text = "README";
            readme.ClientSize = new Size(700, 500);
            TextBox text = new TextBox();
            text.Multiline = true;
            text.ReadOnly = true;
            text.ScrollBars = ScrollBars.Both;
            text.Dock = DockStyle.Fill;
            // README.md is reread from the executable's folder each time the menu item is used.
            text.Lines = File.ReadAllLines(Path.Combine(Application.StartupPath, "README.md"));
            readme.Controls.Add(text);
            // Shown fires once the box is on screen, when ScrollToCaret can take effect.
            readme.Shown += delegate
            {
                // Open at the part on listing a table, which the table message points to:
                // scrolled up to it from the end, it stands at the top
                text.Select(text.TextLength, 0);
                text.ScrollToCaret();
                text.Select(text.Text.IndexOf("## Listing a table by hand"), 0);
                text.ScrollToCaret();
            };
            // Modal, owned by the main window, so the main window waits until the README is
            // closed.
            readme.ShowDialog(this);
        }
    }
}
