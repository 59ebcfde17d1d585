/*
 * Runs after installation to ask the user for a data folder, then stores the chosen language and
 * folder in the application's configuration and logger config. It creates the folder tree under
 * that data folder and seeds it with default XML files from the install directory. The install
 * context parameters "appdir", "language" and "sourcedir" drive every path; "appdir" arrives
 * wrapped in single quotes and is trimmed each time it is read. The dialog's choice is kept in a
 * field and read only after the dialog thread has finished. A helper executable is started if one
 * is present, and cached files are then copied into the data folder.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using System.Configuration.Install;
using System.Diagnostics;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Threading;
using GeneralSources.Logging;

namespace InstallHelper
{
    [RunInstaller(true)]
    public class InstallAction : Installer
    {
        /// <summary>
        /// Set on the dialog thread by showDialog and read on the installer thread only after that
        /// thread has been joined.
        /// </summary>
        private SelectUserDataFolder dlg;

        /// <summary>
        /// ShowDialog blocks until the user closes the dialog, so this thread ends only once a
        /// folder is chosen.
        /// </summary>
        private void showDialog()
        {
            dlg = new SelectUserDataFolder();
            dlg.ShowDialog();
        }

        protected override void OnAfterInstall(IDictionary savedState)
        {
            // erstmal die Grundeinstellungen kopieren
            base.OnBeforeInstall(savedState);
            // Failures in this block are shown to the user and then rethrown, so the installer
            // sees the install action fail.
            try
            {
                // "language" must be a valid culture name; a missing or unknown value throws here
                // and ends in the catch below.
                Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(Context.Parameters["language"]);
                Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(Context.Parameters["language"]);

                // Windows Forms dialogs need a single-threaded apartment, which the installer's
                // thread may not have, so the dialog runs on its own STA thread.
                Thread thread = new Thread(new ThreadStart(showDialog));
                thread.SetApartmentState(ApartmentState.STA);
                // Copying both cultures gives the dialog the same localization as the installer
                // thread.
                thread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
                thread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                thread.Start();
                // Join blocks until the dialog is closed, so dlg is set before its DataFolder is
                // read below.
                thread.Join();

                string appdir = Context.Parameters["appdir"];
                string language = Context.Parameters["language"];
                // Removes surrounding quotes, e.g. 'C:\App\' becomes C:\App\.
                appdir = appdir.Trim('\'');
                // load the Config
                CommonClasses.Configuration config = CommonClasses.Configuration.getInstance(appdir);
                config.load();
                // now change the settings
                config.Language = language;
                config.DataFolder = dlg.DataFolder;
                config.save();
                // change the Log-config
                string appPath = Path.Combine(appdir, "XDOP");
                // Writes the logger config under appdir\XDOP\Log using the data folder just saved.
                LoggerConfig.WriteLoggerConfigFile(Path.Combine(appPath, "Log"), config.DataFolder);

                // create the Basefolder if not exists
                if (!Directory.Exists(dlg.DataFolder))
                {
                    Directory.CreateDirectory(dlg.DataFolder);
                }

                // create the folder structure if not exists
                if (!Directory.Exists(Path.Combine(dlg.DataFolder, "XDOP")))
                {
                    // CreateDirectory also creates missing parent folders, so each existence check
                    // only skips a redundant call.
                    Directory.CreateDirectory(Path.Combine(dlg.DataFolder, "XDOP"));
                }

                // create the Cache-Folder if not exists
                if (!Directory.Exists(Path.Combine(dlg.DataFolder, "XDOP\\Cache")))
                {
                    Directory.CreateDirectory(Path.Combine(dlg.DataFolder, "XDOP\\Cache"));
                }

                // create the Log-Folder if not exists
                if (!Directory.Exists(Path.Combine(dlg.DataFolder, "XDOP\\Log")))
                {
                    Directory.CreateDirectory(Path.Combine(dlg.DataFolder, "XDOP\\Log"));
                }

                // create the Settings-Folder if not exists
                if (!Directory.Exists(Path.Combine(dlg.DataFolder, "Settings")))
                {
                    Directory.CreateDirectory(Path.Combine(dlg.DataFolder, "Settings"));
                }

                // copy the default settings - there is only a Settings-Folder when the program is running
                string path = Path.Combine(Context.Parameters["appdir"].Trim('\''), "XDOP\\Log");
                string source = Path.Combine(path, "LoggerConfig.xml");
                string dest = Path.Combine(dlg.DataFolder, "XDOP\\Log\\LoggerConfig.xml");
                // Overwrites any existing logger config, unlike the settings files below, which
                // are copied only when absent so a reinstall keeps the user's settings.
                File.Copy(source, dest, true);

                // -------------------
                path = Path.Combine(Context.Parameters["appdir"].Trim('\''), "Settings");
                source = Path.Combine(path, "ControlConfiguration.xml");
                dest = Path.Combine(dlg.DataFolder, "Settings\\ControlConfiguration.xml");
                if (!File.Exists(dest))
                {
                    File.Copy(source, dest, true);
                }

                // -------------------
                source = Path.Combine(path, "Configuration.xml");
                dest = Path.Combine(dlg.DataFolder, "Settings\\Configuration.xml");
                if (!File.Exists(dest))
                {
                    File.Copy(source, dest, true);
                }

                // -------------------

                path = Path.Combine(Context.Parameters["appdir"].Trim('\''), "html");
                // This default comes from the html folder of the install directory, not from
                // Settings.
                source = Path.Combine(path, "UserDimensions.xml");
                dest = Path.Combine(dlg.DataFolder, "Settings\\UserDimensions.xml");
                if (!File.Exists(dest))
                {
                    File.Copy(source, dest, true);
                }


                // -------------------
                // now we start the InstallAdditionalFiles, an exe which will copy additional Files after the instalation
                string installedHtmlPath = Path.Combine(Context.Parameters["appdir"].Trim('\''), "html");
                String downloadPath = Context.Parameters["sourcedir"].Trim('\'');
                // A trailing backslash before the closing quote in the argument string would
                // escape that quote when the command line is parsed.
                downloadPath = downloadPath.TrimEnd('\\');
                Process proccess = new Process();

                if (File.Exists(Path.Combine(downloadPath, "InstallAdditionalFiles.exe")))
                {
                    // Passes the download folder and the installed html folder as two quoted
                    // arguments.
                    proccess.StartInfo = new ProcessStartInfo(Path.Combine(downloadPath, "InstallAdditionalFiles.exe"),
                                                              "\"" + downloadPath + "\" \"" + installedHtmlPath + "\"");
                    proccess.StartInfo.UseShellExecute = false;
                    proccess.StartInfo.CreateNoWindow = true;
                    // The process is not waited for; installation continues while it runs.
                    proccess.Start();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + ex.StackTrace);
                throw ex;
            }

            // Copy the last known chaches
            string chachePath = Path.Combine(Context.Parameters["appdir"].Trim('\''), "XDOP\\Cache");
            // Errors while copying cache files are only shown, not rethrown, so they do not fail
            // the installation.
            try
            {
                if (Directory.Exists(chachePath))
                {
                    foreach (String fileName in Directory.GetFiles(chachePath))
                    {
                        // Cuts the folder prefix and its separator to leave the bare name; with
                        // chachePath C:\App\XDOP\Cache (17 chars), removing 18 chars from
                        // C:\App\XDOP\Cache\a.bin leaves a.bin.
                        var file = fileName.Remove(0, chachePath.Length + 1);

                        var sourceChachePath = Path.Combine(chachePath, file);
                        var destChachePath = Path.Combine(dlg.DataFolder, "XDOP\\Cache\\" + file);


                        // The XDOP\Cache folder under the data folder was created in the block
                        // above; existing files are overwritten.
                        File.Copy(sourceChachePath, destChachePath, true);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + ex.StackTrace);
            }
        }
    }
}
