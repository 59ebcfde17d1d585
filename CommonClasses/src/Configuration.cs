/*
 * Configuration keeps the program's settings in memory and stores them in an XML settings file.
 * The parameterless getInstance returns one shared instance: its constructor reads only the
 * DataFolder element of Settings\Configuration.xml under the startup path and places configFile in
 * a Settings folder inside that data folder. getInstance(path) keeps a separate cached instance
 * for each path. Values enter through load(), which runs once per instance, and leave through
 * save(), which rewrites the whole file. The loading flag stops the Language setter from saving
 * while load or RestoreDefault are setting fields.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml;
using System.IO;
using System.Windows.Forms;

namespace CommonClasses {
    public class Configuration {
        /// <summary>
        /// Written to the HR_Selection element by name through ToString and read back with
        /// Enum.Parse, so renaming a member makes older files fail to parse.
        /// </summary>
        public enum HR_Selection { Off, HR_FixedID }
        //Zustand des Programmstarts
        public enum eStartUpAction { ConnectionFile, LastConnection, AutoSearch, WaitForUser }

        #region "Variable declaration and encapsulation"


        /// <summary>
        /// Shared by both getInstance overloads so that concurrent callers cannot create two
        /// instances or change MyConfigs at the same time.
        /// </summary>
        private static object lockObject = new object();

        public event EventHandler LanguageChanged;
        //Statische Instanz der Klasse
        private static Configuration MyInstance = null;
        /// <summary>
        /// Cache of the instances made by getInstance(path); nothing shown ever removes an entry.
        /// </summary>
        private static List<Configuration> MyConfigs = new List<Configuration>();

        //Die gewählte Sprache (en,de,fr,jp) als Standardsprache ist englisch ausgewählt
        private string language;
        /// <summary>
        /// The setter saves only when the value really changes and the instance is not loading, but
        /// it raises LanguageChanged on every assignment, even one with an unchanged value.
        /// </summary>
        public string Language {
            get {
                return language;
            }
            set {
                if (this.language != value) {
                    this.language = value;
                    if (!loading) save();
                }
                if (this.LanguageChanged != null) this.LanguageChanged(this, new EventArgs());
            }
        }

        //Eintrag für dem Startmodus des Programms
        public Configuration.eStartUpAction StartUpAction;
        public string ConnectionFile;
        public bool Autoconnect;
        private string configFile;
        /// <summary>
        /// RestoreDefault sets this to 1000 and TransmissionTimeFailsafe to 500; both are stored as
        /// plain integers by save.
        /// </summary>
        public int failsafeTimeout;
        public int TransmissionTimeFailsafe;
        public bool PlayBuzzerSound;
        public bool CoolDownButtonVisible;
        public bool PauseButtonVisible;
        public bool QuickStopButtonVisible;
        public bool TouchMode;

        public event EventHandler WindowsOnTopChangedChanged;

        private bool MyWindowsAlwaysOnTop;
        /// <summary>
        /// Every assignment raises WindowsOnTopChangedChanged, including those made by load and
        /// RestoreDefault, but unlike Language it never triggers a save.
        /// </summary>
        public bool WindowsAlwaysOnTop {
            get {
                return MyWindowsAlwaysOnTop;
            }
            set {
                MyWindowsAlwaysOnTop = value;
                if (WindowsOnTopChangedChanged != null) WindowsOnTopChangedChanged(this, new EventArgs());
            }
        }
        public bool PrgButtonVisible;
        public string DataFolder;
        /// <summary>
        /// RestoreDefault does not reset this field or HR_CurrentID, so they keep their initializer
        /// values until the file supplies others.
        /// </summary>
        public Configuration.HR_Selection CurrentHR_Selection = CommonClasses.Configuration.HR_Selection.HR_FixedID;
        private string MyHR_CurrentID = "";
        public string HR_CurrentID {
            get {
                return MyHR_CurrentID;
            }
            set {
                MyHR_CurrentID = value;
            }
        }

        /// <summary>
        /// Newest entry first; addLastConnectionFile caps it at six, and both load and save skip
        /// paths that no longer exist on disk.
        /// </summary>
        public List<string> LastUsedConnectionFiles = new List<string>();
        #endregion

        #region "get/Erstellen der Instanz der Klasse"
        //Erstellt den aktuellen Instanz dieser Klasse
        public static Configuration getInstance() {
            lock (lockObject) {
                // Created lazily on first request; every later call returns the same object.
                if (Configuration.MyInstance == null) Configuration.MyInstance = new Configuration();
                return Configuration.MyInstance;
            }
        }

        public static Configuration getInstance(string path) {
            lock (lockObject) {
                foreach (Configuration cfg in Configuration.MyConfigs) {
                    // An instance is reused when its configFile merely begins with the given path,
                    // and the first such match in insertion order wins.
                    if (cfg.configFile.StartsWith(path)) return cfg;
                }
                Configuration config = new Configuration(path);
                Configuration.MyConfigs.Add(config);
                return config;
            }
        }
        #endregion

        /// <summary>
        /// If the startup settings file is missing, defaults are applied and Folder stays "", so
        /// configFile becomes the relative path Settings\Configuration.xml.
        /// </summary>
        private Configuration() {
            //Pfad der Konfigurationsdatei
            string datadir = Path.Combine(Application.StartupPath, @"Settings\Configuration.xml");
            String Folder = null;
           

            //Wenn diese Datei nicht vorhanden ist, dann wird das Arbeitsverzeichnis
            //auf das Programmverzeichnis eingestellt.
            if (!File.Exists(datadir)) {
                this.RestoreDefault();
                Folder = "";

            } else {
                //Die Konfigurationsdatei wird eingelesen
                System.IO.Stream s = new System.IO.FileStream(datadir, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
                System.Xml.XmlReader com = System.Xml.XmlReader.Create(s);
                // The reader scans the whole document, so if several DataFolder elements occur,
                // the last one wins.
                while (com.Read()) {
                    if ((com.NodeType == XmlNodeType.Element) && (com.LocalName.Equals("DataFolder")) && (com.IsStartElement())) {
                       
                        Folder = com.ReadInnerXml();
                    
                    }
                }
                s.Close();
                // A settings file that exists but has no DataFolder element stops construction
                // here, so getInstance() throws instead of returning an instance.
                if (Folder == null )throw new Exception("Configuration file has not data folder element!");
            }
            //Wenn kein Verzeichnis als Parameter angegebenen ist, dann wird das im XML-File angegebene Verzeichnis überprüft
            //bzw erstellt
            if ((Folder != "") && (!Directory.Exists(Folder))) {

               
                    Directory.CreateDirectory(Folder);

            }
            configFile = Path.Combine(Folder, @"Settings\Configuration.xml");
           
        }

        #region "loading and saving"
        /// <summary>
        /// Before load has run, this reads only the language element from the file without loading
        /// anything else. It returns en-US when the file or element is missing, or when reading or
        /// the culture name fails. After load it builds the culture from Language.
        /// </summary>
        public System.Globalization.CultureInfo GetCurrentCultureInfo() {
            lock (syncLoad) {
                if (loaded) return new System.Globalization.CultureInfo(this.Language); ;

                if (!File.Exists(configFile)) {
                    return new System.Globalization.CultureInfo("en-US"); ;
                }
                // Both the UI culture and the formatting culture are saved and restored separately.
                System.Globalization.CultureInfo language=System.Threading.Thread.CurrentThread.CurrentUICulture;
                System.Globalization.CultureInfo culture=System.Threading.Thread.CurrentThread.CurrentCulture;
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-US");
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
                // The finally block restores both thread cultures on every exit, including the
                // early returns inside the try.
                try {
                    System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(configFile);
                    System.Xml.XmlNode res = doc.SelectSingleNode("/*/language");
                    if (res != null) {
                        return new System.Globalization.CultureInfo(res.InnerText);
                    } else
                        return new System.Globalization.CultureInfo("en-US");
                } catch (Exception) {
                    return new System.Globalization.CultureInfo("en-US");
                } finally {
                    System.Threading.Thread.CurrentThread.CurrentUICulture = language;
                    System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                }
            }
        }
        /// <summary>
        /// True while load or RestoreDefault are setting fields, so the Language setter does not
        /// write a half-filled file.
        /// </summary>
        private bool loading = false;
        /// <summary>
        /// Set once per instance; there is no way shown to reset it and load again.
        /// </summary>
        private bool loaded = false;
        /// <summary>
        /// Serialises load and GetCurrentCultureInfo on one instance; save does not take this lock.
        /// </summary>
        private object syncLoad = new object();

        //Anlegen des directory und der Konfigurationsdatei, falls diese noch nicht vorhanden ist
        private Configuration(String Applicationpath) {
         
            // Unlike the parameterless constructor, this one creates the Settings folder at once
            // and reads nothing from disk.
            if (!Directory.Exists(Path.Combine(Applicationpath, "Settings"))) Directory.CreateDirectory(Path.Combine(Applicationpath, "Settings"));
            configFile = Path.Combine(Applicationpath, @"Settings\Configuration.xml");
           
        }

        /// <summary>
        /// Returns true only when no file existed and defaults were applied; it returns false both
        /// after reading the file and when the instance was already loaded.
        /// </summary>
        public bool load() {
            lock (syncLoad) {
                if (loaded) return false;
                // Set before any reading, so every later call returns false immediately.
                loaded = true;
                //Um bei falschen Sprachensettings das Programm nicht abstürzen zu lassen, werden in dieser Prozedur immer die U.S. Culture benutzt
                System.Globalization.CultureInfo language=System.Threading.Thread.CurrentThread.CurrentUICulture;
                System.Globalization.CultureInfo culture=System.Threading.Thread.CurrentThread.CurrentCulture;
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-US");
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
                // With no file the defaults are used; the cultures must be restored here by hand
                // because this early return skips the restore at the end.
                if (!File.Exists(configFile)) {
                    RestoreDefault();
                    System.Threading.Thread.CurrentThread.CurrentUICulture = language;
                    System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                    return true;
                }
                // Keeps the Language assignment near the end of this method from writing the file
                // back while it is still being read.
                loading = true;
                LastUsedConnectionFiles.Clear();
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                doc.XmlResolver = null;
                //Konfigurationsdatei wird anhand des XMLReader ausgelesen
                //passende Werte der Klassen werden zugewiesen

                doc.Load(configFile);
                // Each element is optional and read from the root whatever its name. A missing
                // element leaves the field unchanged, and because RestoreDefault is not called
                // when the file exists, missing values stay at their type defaults (false, 0,
                // null). bool.Parse and the other parsers throw on malformed text, and nothing
                // here catches it.
                System.Xml.XmlNode result = doc.SelectSingleNode("/*/TouchMode");
                if (result != null) {
                    this.TouchMode = bool.Parse(result.InnerText);
                }

                result = doc.SelectSingleNode("/*/ConnectionFile");
                if (result != null) {
                    this.ConnectionFile = result.InnerText;
                }

                result = doc.SelectSingleNode("/*/DataFolder");
                if (result != null) {
                    this.DataFolder = result.InnerText;
                }

                result = doc.SelectSingleNode("/*/HR_Selection");
                if (result != null) {
                    // Expects the member name that save writes, such as "HR_FixedID".
                    this.CurrentHR_Selection = (Configuration.HR_Selection)Enum.Parse(typeof(Configuration.HR_Selection), result.InnerText);
                }

                result = doc.SelectSingleNode("/*/HR_CurrentID");
                if (result != null) {
                    this.HR_CurrentID  = result.InnerText ;
                }

                result = doc.SelectSingleNode("/*/AutoConnect");
                if (result != null) {
                    this.Autoconnect = Boolean.Parse(result.InnerText);
                }

                result = doc.SelectSingleNode("/*/WindowsOnTop");
                if (result != null) {
                    // Goes through the property, so WindowsOnTopChangedChanged is raised during
                    // loading.
                    this.WindowsAlwaysOnTop = Boolean.Parse(result.InnerText);
                }
                //StartUpAction aus der Datei lessen
                result = doc.SelectSingleNode("/*/StartUpAction");
                if (result != null) {
                    this.StartUpAction = (Configuration.eStartUpAction)System.Enum.Parse(typeof(Configuration.eStartUpAction), result.InnerText);

                }
                result = doc.SelectSingleNode("/*/FailsafeTimeout");
                if (result != null) {
                    this.failsafeTimeout = Int32.Parse(result.InnerText);
                }

                result = doc.SelectSingleNode("/*/TransmissionTimeFailsafe");
                if (result != null) {
                    TransmissionTimeFailsafe = Int32.Parse(result.InnerText);
                }

                result = doc.SelectSingleNode("/*/BuzzerSound");
                if (result != null) {
                    this.PlayBuzzerSound = Boolean.Parse(result.InnerText);
                }

                result = doc.SelectSingleNode("/*/CoolDownButton");
                if (result != null) {
                    this.CoolDownButtonVisible = Boolean.Parse(result.InnerText);
                }

                result = doc.SelectSingleNode("/*/PrgButton");
                if (result != null) {
                    this.PrgButtonVisible = Boolean.Parse(result.InnerText);
                }

                result = doc.SelectSingleNode("/*/PauseButton");
                if (result != null) {
                    this.PauseButtonVisible = Boolean.Parse(result.InnerText);
                }


                //*** QuickStop-Button ***//
                result = doc.SelectSingleNode("/*/QuickStopButton");
                if (result != null) {
                    this.QuickStopButtonVisible = Boolean.Parse(result.InnerText);
                }

                result = doc.SelectSingleNode("/*/LastFiles");
                if (result != null) {
                    System.Xml.XmlNodeList filelist = result.SelectNodes("File");
                    foreach (System.Xml.XmlNode res in filelist) {
                        // Entries whose file no longer exists are dropped, so the loaded list can
                        // be shorter than the stored one.
                        if (File.Exists(res.InnerText)) {
                            this.LastUsedConnectionFiles.Add(res.InnerText);
                        }
                    }
                }
                result = doc.SelectSingleNode("/*/language");
                if (result != null) {
                    // Set through the property, so LanguageChanged fires, but loading is still
                    // true and no save happens.
                    this.Language = result.InnerText;
                }

                //Culture wir auf die alten Werte zurückgestellt
                System.Threading.Thread.CurrentThread.CurrentUICulture = language;
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                loading = false;
                return false;
            }
        }

        /// <summary>
        /// Example: with [a,b,c,d,e,f], adding g gives [g,a,b,c,d,e,f], and RemoveRange(6,1) drops
        /// f. Adding a when a is already first returns without saving. If a is found only further
        /// down, it is inserted again at the front. The comparison is an exact, case-sensitive
        /// string match.
        /// </summary>
        public void addLastConnectionFile(String file) {
            if ((this.LastUsedConnectionFiles.Count > 0 ) && (this.LastUsedConnectionFiles[0].Equals(file)) ) return;
            LastUsedConnectionFiles.Insert(0, file);
            if (this.LastUsedConnectionFiles.Count > 6) {
                this.LastUsedConnectionFiles.RemoveRange(6, this.LastUsedConnectionFiles.Count - 6);
            }
            this.save();
        }


        /// <summary>
        /// Writes the language field directly, so neither a save nor LanguageChanged results.
        /// WindowsAlwaysOnTop goes through its property, so its event is raised. HR_Selection,
        /// HR_CurrentID and LastUsedConnectionFiles are left as they are.
        /// </summary>
        public void RestoreDefault() {
            loading = true;
            this.language = "en-US";
            this.ConnectionFile = "";
            this.TouchMode = false;
            this.StartUpAction = eStartUpAction.LastConnection;
            this.Autoconnect = true;
            this.failsafeTimeout = 1000;
            this.TransmissionTimeFailsafe = 500;
            this.PlayBuzzerSound = true;
            this.CoolDownButtonVisible = true;
            this.PauseButtonVisible = false;
            this.QuickStopButtonVisible = false;
            this.PrgButtonVisible = false;
            this.DataFolder = "";
            this.WindowsAlwaysOnTop = true;
            loading = false;

        }
        //writes the current settings to the XML-File
        public bool save() {
            try {
                System.Globalization.CultureInfo language=System.Threading.Thread.CurrentThread.CurrentUICulture;
                System.Globalization.CultureInfo culture=System.Threading.Thread.CurrentThread.CurrentCulture;
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-US");
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
                

                //configuration file
                if (!Directory.Exists(Path.GetDirectoryName(configFile))) Directory.CreateDirectory(Path.GetDirectoryName(configFile));
                System.Xml.XmlWriter config = System.Xml.XmlWriter.Create(configFile);
                config.WriteStartDocument();
                config.WriteStartElement("Root");

                config.WriteStartElement("ConnectionFile");
                config.WriteValue(this.ConnectionFile);
                config.WriteEndElement();

                config.WriteStartElement("TouchMode");
                config.WriteValue(this.TouchMode);
                config.WriteEndElement();

                config.WriteStartElement("DataFolder");
                config.WriteValue(this.DataFolder);
                config.WriteEndElement();

                config.WriteStartElement("StartUpAction");
                // Stored by name, not by number, so load's Enum.Parse gets back the same member.
                config.WriteValue(Enum.GetName(typeof(Configuration.eStartUpAction), this.StartUpAction));
                config.WriteEndElement();

                config.WriteStartElement("AutoConnect");
                config.WriteValue(this.Autoconnect);
                config.WriteEndElement();

                config.WriteStartElement("WindowsOnTop");
                config.WriteValue(this.WindowsAlwaysOnTop);
                config.WriteEndElement();
                config.WriteStartElement("FailsafeTimeout");
                config.WriteValue(this.failsafeTimeout);
                config.WriteEndElement();

                config.WriteStartElement("TransmissionTimeFailsafe");
                config.WriteValue(this.TransmissionTimeFailsafe);
                config.WriteEndElement();
                config.WriteStartElement("BuzzerSound");
                config.WriteValue(this.PlayBuzzerSound);
                config.WriteEndElement();

                config.WriteStartElement("CoolDownButton");
                config.WriteValue(this.CoolDownButtonVisible);
                config.WriteEndElement();

                config.WriteStartElement("PrgButton");
                config.WriteValue(this.PrgButtonVisible);
                config.WriteEndElement();

                config.WriteStartElement("PauseButton");
                config.WriteValue(this.PauseButtonVisible);
                config.WriteEndElement();

                config.WriteStartElement("HR_Selection");
                config.WriteValue(this.CurrentHR_Selection.ToString());
                config.WriteEndElement();

                config.WriteStartElement("HR_CurrentID");
                config.WriteValue(this.HR_CurrentID);
                config.WriteEndElement();

                config.WriteStartElement("language");
                // Writes the field, not the property, so saving never raises LanguageChanged.
                config.WriteValue(this.language);
                config.WriteEndElement();

                config.WriteStartElement("QuickStopButton");
                config.WriteValue(this.QuickStopButtonVisible);
                config.WriteEndElement();

                config.WriteStartElement("LastFiles");
                // Only paths that still exist are written, in list order, so the newest file stays
                // first in the stored list.
                foreach (string file in LastUsedConnectionFiles) {
                    if (File.Exists(file)) {
                        config.WriteStartElement("File");
                        config.WriteValue(file);
                        config.WriteEndElement();
                    }
                }
                // The first call closes LastFiles and the second closes Root; each
                // WriteStartElement above must have its matching WriteEndElement.
                config.WriteEndElement();
                config.WriteEndElement();
                config.WriteEndDocument();
                config.Close();

                System.Threading.Thread.CurrentThread.CurrentUICulture = language;
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            } catch (Exception ) {
                return false;
            }                
            return true;

        }
       
        #endregion 
    }
}
