/*
 * Lets callers fill three read-only text boxes and, on a button click, packs their text with log
 * and cache files into one zip in a folder the user picks. The report reads the boxes only when
 * the button is clicked, so the setters must run before that. The click handler writes Report.txt
 * into a new temp folder, copies in the XDOP log files and any description cache files, zips the
 * folder, deletes the temp tree and then shows a message. Any exception along the way shows an
 * error message instead.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

using System.Reflection;
using ICSharpCode.SharpZipLib.Zip;
using CommonClasses;

namespace WelreDor.GuiElements
{
    public partial class StateReport : Form
    {
        public StateReport()
        {
            InitializeComponent();
            // Supplies the localized titles and texts for both message boxes.
            m_ResourceManager = new System.Resources.ResourceManager("WelreDor.TextResource", System.Reflection.Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// Each setter replaces the box's text outright; nothing is appended.
        /// </summary>
        public void setParaControlInfo(String text)
        {
            this.textBoxParaControlInfo.Text = text;
        }

        public void setDeviceInfo(String text)
        {
            this.textBoxDeviceInfo.Text = text;
        }

        public void setOptionsInfo(String text)
        {
            this.textBoxOptionValues.Text = text;
        }

        private void buttonGenerateFile_Click(object sender, EventArgs e)
        {
            try
            {
                FolderBrowserDialog fbd = new FolderBrowserDialog();
                // The dialog opens at the configured data folder; cancelling ends the handler
                // before anything is created.
                fbd.SelectedPath = Configuration.getInstance().DataFolder;
                if (fbd.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                String systemTmp = Path.GetTempPath();
                // The process id keeps the name apart from other running instances, and the loop
                // appends "a" until the name is free, so an existing "...1234" leads to
                // "...1234a".
                String tempPath = Path.Combine(
                    systemTmp, "para control report" + Process.GetCurrentProcess().Id);
                while (Directory.Exists(tempPath))
                {
                    tempPath += "a";
                }

                Directory.CreateDirectory(tempPath);

                // Collecting files in a "temp" subfolder puts them at the zip's root, and deleting
                // tempPath later removes both levels.
                String destinationPath = Path.Combine(tempPath, "temp");
                Directory.CreateDirectory(destinationPath);

                StreamWriter s = new StreamWriter(Path.Combine(destinationPath, "Report.txt"));
                s.WriteLine(this.textBoxParaControlInfo.Text);
                s.WriteLine(this.textBoxDeviceInfo.Text);
                s.WriteLine(this.textBoxOptionValues.Text);
                // Closing flushes the text to disk before the folder is zipped.
                s.Close();
                // xdop
                String xdopLogPath = Path.Combine(Configuration.getInstance().DataFolder, @"XDOP\Log");
                // Directory.GetFiles throws when XDOP\Log is missing, which ends in the error
                // message; the description cache folder below is optional instead.
                foreach (string fileName in Directory.GetFiles(xdopLogPath))
                {
                    // File.Copy does not overwrite here, so a second file with the same name
                    // throws and ends in the error message.
                    File.Copy(fileName, Path.Combine(destinationPath, Path.GetFileName(fileName)));
                }
                if (Directory.Exists(XDOP.XDOPCore.GetInstance().DescriptionCachePath))
                {
                    foreach (string path in Directory.GetFiles(XDOP.XDOPCore.GetInstance().DescriptionCachePath))
                    {
                        File.Copy(path, Path.Combine(destinationPath, Path.GetFileName(path)));
                    }
                }

                String zipFileName = Path.Combine(fbd.SelectedPath, "para control report.zip");
                FastZip fZip = new FastZip();
                // Recursion is on and the filter is null, so every file under destinationPath goes
                // into the archive.
                fZip.CreateZip(zipFileName, destinationPath, true, null);
                Directory.Delete(tempPath, true);

                MyMessageBox.Show(
                    m_ResourceManager.GetString("ReportCreated"), 
                    m_ResourceManager.GetString("Information"),
                    MessageBoxButtons.OK, 
                    MessageBoxIcon.Asterisk,
                    MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.DefaultDesktopOnly);
            }
            catch (Exception)
            {
                MyMessageBox.Show(
                    m_ResourceManager.GetString("ErrorReport"),
                    m_ResourceManager.GetString("Error"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.DefaultDesktopOnly);
            }
        }

        private void StateReport_Load(object sender, EventArgs e)
        {

        }
    }
}
