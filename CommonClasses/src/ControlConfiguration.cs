/*
 * Holds one process-wide set of workout control settings and remembered window layouts, and stores
 * them as XML in a Settings folder under the data folder that Configuration reports. getInstance
 * creates the single instance under a lock. The constructor assigns built-in defaults and then
 * calls load, which overwrites only the values it finds in the file. save writes the current state
 * back, RestoreDefault resets it in memory, and each of the three raises ConfigChanged when it
 * finishes. load and save switch the thread to en-US culture while they run, so numbers are read
 * with '.' as the decimal separator whatever the user's culture.
 */
using System;
using System.Xml;
using System.IO;
using System.Drawing;
using System.Threading;
using System.Globalization;


namespace CommonClasses
{
    public class ControlConfiguration
    {
        /// <summary>
        /// Guards lazy creation in getInstance. It is static so that every caller locks the same
        /// object.
        /// </summary>
        static Object lockObject = new Object();
        /// <summary>
        /// Stored in the XML as the member name, so renaming a member makes files saved earlier
        /// throw when load parses them.
        /// </summary>
        public enum PaceUnitEnum
        {
            minKm,
            minMiles
        };
       
        public PaceUnitEnum PaceUnit; //Enum.Parse(typeof(PaceUnitEnum), PaceUnit) return the enum

        /// <summary>
        /// Cool-down target values. Because this struct lives in a field, load assigns its members
        /// in place, while code that copies MyCooldownSetting into a local changes only the copy.
        /// </summary>
        public struct CoolDownSettings
        {            
            public float speedValue;
            public String speedUnit; // can be "bpm", "%", "m", "km/h"            
            public float accelerationValue;
            public int duration;
            public float elevation;
            public string elevationUnit; // can be "bpm", "%", "m", "km/h"                        
            /// <summary>
            /// Null means no saved layout; save then writes no DefaultLocationAndSize element
            /// inside the CoolDownSettings block.
            /// </summary>
            public DefaultLocationAndSize DefaultLocationAndSize;

            /// <summary>
            /// Parameter order differs from field order, and acceleration comes last, after the
            /// layout. In the defaults (5, "km/h", 180, 0, "%", null, 0.1f), 180 is the duration, 0
            /// the elevation and 0.1 the acceleration.
            /// </summary>
            public CoolDownSettings(Single speed, String speedunit, Int32 duration, Single elevation, string elevationUnit, DefaultLocationAndSize defaultLocationAndSize, float acceleration)
            {

                this.accelerationValue = acceleration;
                this.DefaultLocationAndSize = defaultLocationAndSize;
                this.speedValue = speed;
                this.speedUnit = speedunit;                
                this.duration = duration;
                this.elevation = elevation;
                this.elevationUnit = elevationUnit;
                
            }



        };        
        /// <summary>
        /// A public field, not a property, so callers can assign single members such as
        /// MyCooldownSetting.duration directly. Such changes reach disk only when save runs.
        /// </summary>
        public CoolDownSettings MyCooldownSetting;

        /// <summary>
        /// Speed target values, read and written under the SpeedSettings element. The defaults are
        /// speed 5 km/h, countdown 0 and acceleration 2.
        /// </summary>
        public struct SpeedSettings
        {
            
            public float speedValue;
            public String speedUnit; // can be "bpm", "%", "m", "km/h"            
            public int countDown;
            public float acceleration;
            public DefaultLocationAndSize DefaultLocationAndSize;

            public SpeedSettings(Single speed, String speedunit, int countdown, float acceleration, DefaultLocationAndSize defaultLocationAndSize)
            {
                this.DefaultLocationAndSize = defaultLocationAndSize;
                this.speedValue = speed;
                this.speedUnit = speedunit;                
                this.countDown = countdown;
                this.acceleration = acceleration;
            }



        };
        public SpeedSettings MySpeedSetting; 

        /// <summary>
        /// Elevation target values, read and written under the ElevationSettings element. The
        /// defaults are 2 with unit "%" and countdown 0.
        /// </summary>
        public struct ElevationSettings
        {
            
            public float elevationValue;
            public string elevationUnit; // can be "bpm", "%", "m", "km/h"
            public int countDown;            
            public DefaultLocationAndSize DefaultLocationAndSize;

            public ElevationSettings(Single elevationvalue, string elevationunit, Int32 countdown, DefaultLocationAndSize defaultLocationAndSize)
            {
                this.DefaultLocationAndSize = defaultLocationAndSize;
                this.elevationValue = elevationvalue;
                this.elevationUnit = elevationunit;                
                this.countDown = countdown;
            }



        };
        public ElevationSettings MyElevationSetting;


        public delegate void ControlConfigurationChangedEventHandler(Object sender); 
        /// <summary>
        /// Raised with this instance as sender after load, RestoreDefault or save completes. The
        /// constructor's own call to load runs before anyone can subscribe, so that call raises
        /// nothing.
        /// </summary>
        public event ControlConfigurationChangedEventHandler ConfigChanged;


        /// <summary>
        /// Created by the first getInstance call and kept from then on.
        /// </summary>
        private static ControlConfiguration MyInstance;
        /// <summary>
        /// The lock makes the null check and the construction one step, so two threads calling at
        /// once get the same object. The first caller also waits for the XML file to be read,
        /// because the constructor loads it.
        /// </summary>
        public static ControlConfiguration getInstance()
        {
            lock (lockObject)
            {
                if (MyInstance == null)
                    MyInstance = new ControlConfiguration();

                return MyInstance;
            }
        }
        /// <summary>
        /// Full path of the XML file. It is fixed in the constructor, and both load and save use
        /// it.
        /// </summary>
        private String configFile;
        /// <summary>
        /// Remembered window layouts. Null means none is saved; save then writes no element for
        /// that layout, and RestoreDefault sets each one back to null.
        /// </summary>
        public DefaultLocationAndSize StopCountDownDefaultLocationAndSize = null;
        public DefaultLocationAndSize ProfileCountDownDefaultLocationAndSize = null;
        public DefaultLocationAndSize PaceDefaultLocationAndSize = null;
        public DefaultLocationAndSize StopCountDownSettingsDefaultLocationAndSize = null;
        public DefaultLocationAndSize OptionsViewDefaultLocationAndSize = null;
        public DefaultLocationAndSize LastMainWindowLocationAndSizeBeforeTouchMode = null;

        /// <summary>
        /// Private, so instances come only from getInstance. The order matters: the folder and
        /// configFile must exist before load runs, and the defaults are assigned first so that
        /// values missing from the file keep them.
        /// </summary>
        private ControlConfiguration()
        {
            // Configuration is loaded first so that its DataFolder can be read to build the paths
            // below.
            Configuration conf = Configuration.getInstance();
            conf.load();
            // Creates the Settings folder on first run so that save can later create the file
            // inside it.
            if (!Directory.Exists(Path.Combine(conf.DataFolder, "Settings")))
                Directory.CreateDirectory(Path.Combine(conf.DataFolder, "Settings"));
            // The backslash inside the second argument makes this a Windows-style path.
            configFile = Path.Combine(conf.DataFolder, "Settings\\ControlConfiguration.xml");
            PaceUnit = PaceUnitEnum.minKm;
            // These defaults repeat the ones in RestoreDefault; keep the two sets equal.
            MyCooldownSetting = new CoolDownSettings(5, "km/h", 180, 0, "%", null, 0.1f);
            MySpeedSetting = new SpeedSettings(5, "km/h", 0, 2, null);
            MyElevationSetting = new ElevationSettings(2, "%", 0, null);
            // Reads the file if it exists. Otherwise RestoreDefault assigns the same defaults
            // again.
            load();
        }


        /// <summary>
        /// Returns true only when no file exists and the defaults were applied; after reading an
        /// existing file it returns false. Values are assigned as they are parsed, so an exception
        /// part way through leaves earlier values already changed and later ones untouched.
        /// </summary>
        public Boolean load()
        {
            // Both current cultures are kept so they can be put back on either return path.
            System.Globalization.CultureInfo oldCultureInfoUI = System.Threading.Thread.CurrentThread.CurrentUICulture;
            System.Globalization.CultureInfo oldCultureInfo = System.Threading.Thread.CurrentThread.CurrentCulture;
            // int.Parse, Single.Parse and float.Parse below use the thread culture. Under en-US
            // the text 0.1 reads as one tenth, rather than failing or being misread under a
            // culture that uses a comma as the decimal separator.
            System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            if (!File.Exists(configFile))
            {
                // With no file, every setting goes back to its default, and RestoreDefault also
                // raises ConfigChanged.
                RestoreDefault();
                System.Threading.Thread.CurrentThread.CurrentUICulture = oldCultureInfoUI;
                System.Threading.Thread.CurrentThread.CurrentCulture = oldCultureInfo;
                return true;
            }
            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs or entities that the file refers to are not fetched
            // while it loads.
            doc.XmlResolver = null;
            // Malformed XML throws here, before any setting has changed.
            doc.Load(configFile);


            XmlNode PaceUnitNode = doc.SelectSingleNode("/*/PaceUnit");
            if (PaceUnitNode != null)
                PaceUnit = (PaceUnitEnum)Enum.Parse(typeof(PaceUnitEnum), PaceUnitNode.InnerText);

            // Each layout block needs all five of its children. If the block exists but a child is
            // missing, SelectSingleNode returns null and reading InnerText throws.
            XmlNode lastMainWindowLocationAndSizeBeforeTouchMode = doc.SelectSingleNode("/*/LastMainWindowLocationAndSizeBeforeTouchMode");
            if (lastMainWindowLocationAndSizeBeforeTouchMode != null)
            {

                Boolean wasMax = false;
                int locationx = int.Parse(lastMainWindowLocationAndSizeBeforeTouchMode.SelectSingleNode("LocationX").InnerText);
                int locationy = int.Parse(lastMainWindowLocationAndSizeBeforeTouchMode.SelectSingleNode("LocationY").InnerText);
                int width = int.Parse(lastMainWindowLocationAndSizeBeforeTouchMode.SelectSingleNode("SizeWidth").InnerText);
                int height = int.Parse(lastMainWindowLocationAndSizeBeforeTouchMode.SelectSingleNode("SizeHeight").InnerText);
                // Boolean.Parse accepts true or false in any letter case, which covers what
                // XmlWriter writes for a bool.
                wasMax = Boolean.Parse(lastMainWindowLocationAndSizeBeforeTouchMode.SelectSingleNode("WasMaximized").InnerText);
                // Example: LocationX 100, LocationY 50, SizeWidth 800, SizeHeight 600 and
                // WasMaximized true store Point(100, 50), Size(800, 600) and true.
                LastMainWindowLocationAndSizeBeforeTouchMode = new DefaultLocationAndSize(new System.Drawing.Point(locationx, locationy), new Size(width, height), wasMax);
            }



            // This local XmlNode has the same name as the field, which is why the assignment below
            // needs this.
            XmlNode PaceDefaultLocationAndSize = doc.SelectSingleNode("/*/PaceDefaultLocationAndSize");
            if (PaceDefaultLocationAndSize != null)
            {

                Boolean wasMax = false;
                int locationx = int.Parse(PaceDefaultLocationAndSize.SelectSingleNode("LocationX").InnerText);
                int locationy = int.Parse(PaceDefaultLocationAndSize.SelectSingleNode("LocationY").InnerText);
                int width = int.Parse(PaceDefaultLocationAndSize.SelectSingleNode("SizeWidth").InnerText);
                int height = int.Parse(PaceDefaultLocationAndSize.SelectSingleNode("SizeHeight").InnerText);
                wasMax = Boolean.Parse(PaceDefaultLocationAndSize.SelectSingleNode("WasMaximized").InnerText);
                this.PaceDefaultLocationAndSize = new DefaultLocationAndSize(new System.Drawing.Point(locationx, locationy), new Size(width, height), wasMax);
            }

            XmlNode OptionsViewDefaultLocationAndSize = doc.SelectSingleNode("/*/OptionsViewDefaultLocationAndSize");
            if (OptionsViewDefaultLocationAndSize != null)
            {

                Boolean wasMax = false;
                int locationx = int.Parse(OptionsViewDefaultLocationAndSize.SelectSingleNode("LocationX").InnerText);
                int locationy = int.Parse(OptionsViewDefaultLocationAndSize.SelectSingleNode("LocationY").InnerText);
                int width = int.Parse(OptionsViewDefaultLocationAndSize.SelectSingleNode("SizeWidth").InnerText);
                int height = int.Parse(OptionsViewDefaultLocationAndSize.SelectSingleNode("SizeHeight").InnerText);
                wasMax = Boolean.Parse(OptionsViewDefaultLocationAndSize.SelectSingleNode("WasMaximized").InnerText);
                this.OptionsViewDefaultLocationAndSize = new DefaultLocationAndSize(new System.Drawing.Point(locationx, locationy), new Size(width, height), wasMax);
            }


            // The remaining layout blocks follow the same five-child pattern. Each local node
            // again shares its field's name.
            XmlNode StopCountDownSettingsDefaultLocationAndSize = doc.SelectSingleNode("/*/StopCountDownSettingsDefaultLocationAndSize");
            if (StopCountDownSettingsDefaultLocationAndSize != null)
            {

                Boolean wasMax = false;
                int locationx = int.Parse(StopCountDownSettingsDefaultLocationAndSize.SelectSingleNode("LocationX").InnerText);
                int locationy = int.Parse(StopCountDownSettingsDefaultLocationAndSize.SelectSingleNode("LocationY").InnerText);
                int width = int.Parse(StopCountDownSettingsDefaultLocationAndSize.SelectSingleNode("SizeWidth").InnerText);
                int height = int.Parse(StopCountDownSettingsDefaultLocationAndSize.SelectSingleNode("SizeHeight").InnerText);
                wasMax = Boolean.Parse(StopCountDownSettingsDefaultLocationAndSize.SelectSingleNode("WasMaximized").InnerText);
                this.StopCountDownSettingsDefaultLocationAndSize = new DefaultLocationAndSize(new System.Drawing.Point(locationx, locationy), new Size(width, height), wasMax);
            }
            XmlNode StopCountDownDefaultLocationAndSize = doc.SelectSingleNode("/*/StopCountDownDefaultLocationAndSize");
            if (StopCountDownDefaultLocationAndSize != null)
            {
                Boolean wasMax = false;
                int locationx = int.Parse(StopCountDownDefaultLocationAndSize.SelectSingleNode("LocationX").InnerText);
                int locationy = int.Parse(StopCountDownDefaultLocationAndSize.SelectSingleNode("LocationY").InnerText);
                int width = int.Parse(StopCountDownDefaultLocationAndSize.SelectSingleNode("SizeWidth").InnerText);
                int height = int.Parse(StopCountDownDefaultLocationAndSize.SelectSingleNode("SizeHeight").InnerText);
                wasMax = Boolean.Parse(StopCountDownDefaultLocationAndSize.SelectSingleNode("WasMaximized").InnerText);
                this.StopCountDownDefaultLocationAndSize = new DefaultLocationAndSize(new System.Drawing.Point(locationx, locationy), new Size(width, height), wasMax);
            }

            XmlNode ProfileCountDownDefaultLocationAndSize = doc.SelectSingleNode("/*/ProfileCountDownDefaultLocationAndSize");
            if (ProfileCountDownDefaultLocationAndSize != null)
            {
                Boolean wasMax = false;
                int locationx = int.Parse(ProfileCountDownDefaultLocationAndSize.SelectSingleNode("LocationX").InnerText);
                int locationy = int.Parse(ProfileCountDownDefaultLocationAndSize.SelectSingleNode("LocationY").InnerText);
                int width = int.Parse(ProfileCountDownDefaultLocationAndSize.SelectSingleNode("SizeWidth").InnerText);
                int height = int.Parse(ProfileCountDownDefaultLocationAndSize.SelectSingleNode("SizeHeight").InnerText);
                wasMax = Boolean.Parse(ProfileCountDownDefaultLocationAndSize.SelectSingleNode("WasMaximized").InnerText);
                this.ProfileCountDownDefaultLocationAndSize = new DefaultLocationAndSize(new System.Drawing.Point(locationx, locationy), new Size(width, height), wasMax);
            }

            // Inside each settings block every child is optional. A missing child keeps the value
            // from the defaults or from an earlier load.
            XmlNode CoolDownSettingsNode = doc.SelectSingleNode("/*/CoolDownSettings");
            if (CoolDownSettingsNode != null)
            {

                XmlNode temp;

                // Child names must match what save writes exactly, because XPath names are
                // case-sensitive. This block uses lowercase names such as speedvalue and
                // accelerationvalue.
                temp = CoolDownSettingsNode.SelectSingleNode("speedvalue");
                if (temp != null)
                    MyCooldownSetting.speedValue = Single.Parse(temp.InnerText);

                temp = CoolDownSettingsNode.SelectSingleNode("accelerationvalue");
                if (temp != null)
                    MyCooldownSetting.accelerationValue = Single.Parse(temp.InnerText);

                // A nested layout uses the same five children as the top-level layouts.
                temp = CoolDownSettingsNode.SelectSingleNode("DefaultLocationAndSize");
                if (temp != null)
                {
                    Boolean wasMax = false;
                    int locationx = int.Parse(temp.SelectSingleNode("LocationX").InnerText);
                    int locationy = int.Parse(temp.SelectSingleNode("LocationY").InnerText);
                    int width = int.Parse(temp.SelectSingleNode("SizeWidth").InnerText);
                    int height = int.Parse(temp.SelectSingleNode("SizeHeight").InnerText);
                    wasMax = Boolean.Parse(temp.SelectSingleNode("WasMaximized").InnerText);
                    MyCooldownSetting.DefaultLocationAndSize = new DefaultLocationAndSize(new System.Drawing.Point(locationx, locationy), new Size(width, height), wasMax);
                }

                temp = CoolDownSettingsNode.SelectSingleNode("speedunit");
                if (temp != null)
                    MyCooldownSetting.speedUnit = temp.InnerText;

                temp = CoolDownSettingsNode.SelectSingleNode("duration");
                if (temp != null)
                    MyCooldownSetting.duration = int.Parse(temp.InnerText);

                temp = CoolDownSettingsNode.SelectSingleNode("elevation");
                if (temp != null)
                    MyCooldownSetting.elevation = float.Parse(temp.InnerText);

                // Unlike the other children of this block, elevationUnit is camel-cased; save
                // writes the same spelling.
                temp = CoolDownSettingsNode.SelectSingleNode("elevationUnit");
                if (temp != null)
                    MyCooldownSetting.elevationUnit = temp.InnerText;

            }

            XmlNode ElevationSettings = doc.SelectSingleNode("/*/ElevationSettings");
            if (ElevationSettings != null)
            {

                XmlNode temp;

                // The key here is elevationValue in camel case, while the speed keys elsewhere are
                // all lowercase.
                temp = ElevationSettings.SelectSingleNode("elevationValue");
                if (temp != null)
                    MyElevationSetting.elevationValue = Single.Parse(temp.InnerText);

                temp = ElevationSettings.SelectSingleNode("DefaultLocationAndSize");
                if (temp != null)
                {
                    Boolean wasMax = false;
                    int locationx = int.Parse(temp.SelectSingleNode("LocationX").InnerText);
                    int locationy = int.Parse(temp.SelectSingleNode("LocationY").InnerText);
                    int width = int.Parse(temp.SelectSingleNode("SizeWidth").InnerText);
                    int height = int.Parse(temp.SelectSingleNode("SizeHeight").InnerText);
                    wasMax = Boolean.Parse(temp.SelectSingleNode("WasMaximized").InnerText);
                    MyElevationSetting.DefaultLocationAndSize = new DefaultLocationAndSize(new System.Drawing.Point(locationx, locationy), new Size(width, height), wasMax);
                }

                temp = ElevationSettings.SelectSingleNode("elevationUnit");
                if (temp != null)
                    MyElevationSetting.elevationUnit = temp.InnerText;

                temp = ElevationSettings.SelectSingleNode("countdown");
                if (temp != null)
                    MyElevationSetting.countDown = int.Parse(temp.InnerText);

            }


            // These children are read in a different order from the one save writes them in. Each
            // is found by name, so the order has no effect.
            XmlNode SpeedSettings = doc.SelectSingleNode("/*/SpeedSettings");
            if (SpeedSettings != null)
            {

                XmlNode temp;





                temp = SpeedSettings.SelectSingleNode("DefaultLocationAndSize");
                if (temp != null)
                {
                    Boolean wasMax = false;
                    int locationx = int.Parse(temp.SelectSingleNode("LocationX").InnerText);
                    int locationy = int.Parse(temp.SelectSingleNode("LocationY").InnerText);
                    int width = int.Parse(temp.SelectSingleNode("SizeWidth").InnerText);
                    int height = int.Parse(temp.SelectSingleNode("SizeHeight").InnerText);
                    wasMax = Boolean.Parse(temp.SelectSingleNode("WasMaximized").InnerText);
                    MySpeedSetting.DefaultLocationAndSize = new DefaultLocationAndSize(new System.Drawing.Point(locationx, locationy), new Size(width, height), wasMax);
                }
                temp = SpeedSettings.SelectSingleNode("speedvalue");
                if (temp != null)
                    MySpeedSetting.speedValue = Single.Parse(temp.InnerText);

                temp = SpeedSettings.SelectSingleNode("speedunit");
                if (temp != null)
                    MySpeedSetting.speedUnit = temp.InnerText;
                temp = SpeedSettings.SelectSingleNode("acceleration");
                if (temp != null)
                    MySpeedSetting.acceleration = float.Parse(temp.InnerText);

                temp = SpeedSettings.SelectSingleNode("countdown");
                if (temp != null)
                    MySpeedSetting.countDown = int.Parse(temp.InnerText);



            }

            // Cultures are restored before ConfigChanged so that handlers run under the user's own
            // culture.
            System.Threading.Thread.CurrentThread.CurrentCulture = oldCultureInfo;
            System.Threading.Thread.CurrentThread.CurrentUICulture = oldCultureInfoUI;

            // With no subscribers the event is null, and invoking it would throw.
            if (this.ConfigChanged != null)
                this.ConfigChanged(this);
            // false signals that a file was read rather than replaced by defaults.
            return false;
        }
        /// <summary>
        /// Resets every setting in memory only; the file keeps its contents until save runs, and a
        /// later load would bring them back. The values mirror those set in the constructor.
        /// </summary>
        public void RestoreDefault()
        {
            this.StopCountDownDefaultLocationAndSize = null;
            this.ProfileCountDownDefaultLocationAndSize = null;
            this.PaceUnit = PaceUnitEnum.minKm;
            this.PaceDefaultLocationAndSize = null;
            
            this.StopCountDownSettingsDefaultLocationAndSize = null;
            this.LastMainWindowLocationAndSizeBeforeTouchMode = null;
            this.OptionsViewDefaultLocationAndSize = null;            
            // Whole structs are replaced, so any layout stored inside them goes back to null too.
            MyCooldownSetting = new CoolDownSettings(5, "km/h", 180, 0, "%", null, 0.1f);
            MySpeedSetting = new SpeedSettings(5, "km/h", 0, 2, null);
            MyElevationSetting = new ElevationSettings(2, "%", 0, null);

            if (this.ConfigChanged != null)
                this.ConfigChanged(this);

        }
        /// <summary>
        /// Overwrites the whole file with the current state. Only non-null layouts get an element,
        /// while the three settings blocks are always written. ConfigChanged is raised after the
        /// file is closed and the cultures are restored.
        /// </summary>
        public void save()
        {

            System.Globalization.CultureInfo oldCultureInfoUI = System.Threading.Thread.CurrentThread.CurrentUICulture;
            System.Globalization.CultureInfo oldCultureInfo = System.Threading.Thread.CurrentThread.CurrentCulture;
            // XmlWriter.WriteValue writes numbers in XML's culture-independent form, for example
            // 0.1, which load then parses back under en-US.
            System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");


            // Creates or truncates the file at configFile. The Settings folder made in the
            // constructor has to exist.
            XmlWriter writer = XmlWriter.Create(configFile);
            writer.WriteStartDocument();
            writer.WriteStartElement("Root");

            writer.WriteStartElement("PaceUnit");
            // Written as the enum member name, for example minMiles, which Enum.Parse in load
            // turns back into the value.
            writer.WriteValue(PaceUnit.ToString());
            writer.WriteEndElement();


            // Skipped when null. load then leaves that field as it was, so a null layout is never
            // read back from the file.
            if (LastMainWindowLocationAndSizeBeforeTouchMode != null)
            {

                writer.WriteStartElement("LastMainWindowLocationAndSizeBeforeTouchMode");
                writer.WriteStartElement("LocationX");
                writer.WriteValue(LastMainWindowLocationAndSizeBeforeTouchMode.Location.X);
                writer.WriteEndElement();
                writer.WriteStartElement("LocationY");
                writer.WriteValue(LastMainWindowLocationAndSizeBeforeTouchMode.Location.Y);
                writer.WriteEndElement();
                writer.WriteStartElement("SizeWidth");
                writer.WriteValue(LastMainWindowLocationAndSizeBeforeTouchMode.Size.Width);
                writer.WriteEndElement();
                writer.WriteStartElement("SizeHeight");
                writer.WriteValue(LastMainWindowLocationAndSizeBeforeTouchMode.Size.Height);
                writer.WriteEndElement();
                writer.WriteStartElement("WasMaximized");
                // A bool is written as true or false, which Boolean.Parse reads back.
                writer.WriteValue(LastMainWindowLocationAndSizeBeforeTouchMode.WasMaximized);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }

            if (this.PaceDefaultLocationAndSize != null)
            {
                writer.WriteStartElement("PaceDefaultLocationAndSize");
                writer.WriteStartElement("LocationX");
                writer.WriteValue(this.PaceDefaultLocationAndSize.Location.X);
                writer.WriteEndElement();
                writer.WriteStartElement("LocationY");
                writer.WriteValue(this.PaceDefaultLocationAndSize.Location.Y);
                writer.WriteEndElement();
                writer.WriteStartElement("SizeWidth");
                writer.WriteValue(this.PaceDefaultLocationAndSize.Size.Width);
                writer.WriteEndElement();

                // Here WasMaximized is written before SizeHeight, but in the block above it comes
                // after. load looks children up by name, so both orders read back the same.
                writer.WriteStartElement("WasMaximized");
                writer.WriteValue(this.PaceDefaultLocationAndSize.WasMaximized);
                writer.WriteEndElement();
                writer.WriteStartElement("SizeHeight");
                writer.WriteValue(this.PaceDefaultLocationAndSize.Size.Height);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }

            if (this.OptionsViewDefaultLocationAndSize != null)
            {
                writer.WriteStartElement("OptionsViewDefaultLocationAndSize");
                writer.WriteStartElement("LocationX");
                writer.WriteValue(this.OptionsViewDefaultLocationAndSize.Location.X);
                writer.WriteEndElement();
                writer.WriteStartElement("LocationY");
                writer.WriteValue(this.OptionsViewDefaultLocationAndSize.Location.Y);
                writer.WriteEndElement();
                writer.WriteStartElement("SizeWidth");
                writer.WriteValue(this.OptionsViewDefaultLocationAndSize.Size.Width);
                writer.WriteEndElement();

                writer.WriteStartElement("WasMaximized");
                writer.WriteValue(this.OptionsViewDefaultLocationAndSize.WasMaximized);
                writer.WriteEndElement();
                writer.WriteStartElement("SizeHeight");
                writer.WriteValue(this.OptionsViewDefaultLocationAndSize.Size.Height);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }

            if (this.StopCountDownSettingsDefaultLocationAndSize != null)
            {
                writer.WriteStartElement("StopCountDownSettingsDefaultLocationAndSize");
                writer.WriteStartElement("LocationX");
                writer.WriteValue(this.StopCountDownSettingsDefaultLocationAndSize.Location.X);
                writer.WriteEndElement();
                writer.WriteStartElement("LocationY");
                writer.WriteValue(this.StopCountDownSettingsDefaultLocationAndSize.Location.Y);
                writer.WriteEndElement();
                writer.WriteStartElement("SizeWidth");
                writer.WriteValue(this.StopCountDownSettingsDefaultLocationAndSize.Size.Width);
                writer.WriteEndElement();

                writer.WriteStartElement("WasMaximized");
                writer.WriteValue(this.StopCountDownSettingsDefaultLocationAndSize.WasMaximized);
                writer.WriteEndElement();
                writer.WriteStartElement("SizeHeight");
                writer.WriteValue(this.StopCountDownSettingsDefaultLocationAndSize.Size.Height);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            if (this.StopCountDownDefaultLocationAndSize != null)
            {
                writer.WriteStartElement("StopCountDownDefaultLocationAndSize");
                writer.WriteStartElement("LocationX");
                writer.WriteValue(this.StopCountDownDefaultLocationAndSize.Location.X);
                writer.WriteEndElement();
                writer.WriteStartElement("LocationY");
                writer.WriteValue(this.StopCountDownDefaultLocationAndSize.Location.Y);
                writer.WriteEndElement();
                writer.WriteStartElement("SizeWidth");
                writer.WriteValue(this.StopCountDownDefaultLocationAndSize.Size.Width);
                writer.WriteEndElement();

                writer.WriteStartElement("WasMaximized");
                writer.WriteValue(this.StopCountDownDefaultLocationAndSize.WasMaximized);
                writer.WriteEndElement();
                writer.WriteStartElement("SizeHeight");
                writer.WriteValue(this.StopCountDownDefaultLocationAndSize.Size.Height);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            if (this.ProfileCountDownDefaultLocationAndSize != null)
            {
                writer.WriteStartElement("ProfileCountDownDefaultLocationAndSize");
                writer.WriteStartElement("LocationX");
                writer.WriteValue(this.ProfileCountDownDefaultLocationAndSize.Location.X);
                writer.WriteEndElement();
                writer.WriteStartElement("LocationY");
                writer.WriteValue(this.ProfileCountDownDefaultLocationAndSize.Location.Y);
                writer.WriteEndElement();
                writer.WriteStartElement("SizeWidth");
                writer.WriteValue(this.ProfileCountDownDefaultLocationAndSize.Size.Width);
                writer.WriteEndElement();

                writer.WriteStartElement("WasMaximized");
                writer.WriteValue(this.ProfileCountDownDefaultLocationAndSize.WasMaximized);
                writer.WriteEndElement();
                writer.WriteStartElement("SizeHeight");
                writer.WriteValue(this.ProfileCountDownDefaultLocationAndSize.Size.Height);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }

            // The three settings blocks are written unconditionally, so after a save, load finds
            // every child it looks for in them.
            writer.WriteStartElement("CoolDownSettings");
            writer.WriteStartElement("speedvalue");
            writer.WriteValue(MyCooldownSetting.speedValue);
            writer.WriteEndElement();

            writer.WriteStartElement("accelerationvalue");
            writer.WriteValue(MyCooldownSetting.accelerationValue);
            writer.WriteEndElement();
            // The cool-down layout is optional, like the top-level layouts.
            if (MyCooldownSetting.DefaultLocationAndSize != null)
            {
                writer.WriteStartElement("DefaultLocationAndSize");
                writer.WriteStartElement("LocationX");
                writer.WriteValue(MyCooldownSetting.DefaultLocationAndSize.Location.X);
                writer.WriteEndElement();
                writer.WriteStartElement("LocationY");
                writer.WriteValue(MyCooldownSetting.DefaultLocationAndSize.Location.Y);
                writer.WriteEndElement();
                writer.WriteStartElement("SizeWidth");
                writer.WriteValue(MyCooldownSetting.DefaultLocationAndSize.Size.Width);
                writer.WriteEndElement();

                writer.WriteStartElement("WasMaximized");
                writer.WriteValue(MyCooldownSetting.DefaultLocationAndSize.WasMaximized);
                writer.WriteEndElement();
                writer.WriteStartElement("SizeHeight");
                writer.WriteValue(MyCooldownSetting.DefaultLocationAndSize.Size.Height);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }

            writer.WriteStartElement("speedunit");
            // Unit strings are written as they are, for example km/h or %, and load reads them
            // back unchanged.
            writer.WriteValue(MyCooldownSetting.speedUnit);
            writer.WriteEndElement();

            writer.WriteStartElement("duration");
            // Written as an integer, which int.Parse in load accepts.
            writer.WriteValue(MyCooldownSetting.duration);
            writer.WriteEndElement();

            writer.WriteStartElement("elevation");
            writer.WriteValue(MyCooldownSetting.elevation);
            writer.WriteEndElement();

            writer.WriteStartElement("elevationUnit");
            writer.WriteValue(MyCooldownSetting.elevationUnit);
            writer.WriteEndElement();

            writer.WriteEndElement(); //end of cooldown setting

            // Its child names match the ones load reads: elevationValue, elevationUnit and
            // countdown.
            writer.WriteStartElement("ElevationSettings");
            writer.WriteStartElement("elevationValue");
            writer.WriteValue(MyElevationSetting.elevationValue);
            writer.WriteEndElement();

            writer.WriteStartElement("elevationUnit");
            writer.WriteValue(MyElevationSetting.elevationUnit);
            writer.WriteEndElement();
            if (MyElevationSetting.DefaultLocationAndSize != null)
            {
                writer.WriteStartElement("DefaultLocationAndSize");
                writer.WriteStartElement("LocationX");
                writer.WriteValue(MyElevationSetting.DefaultLocationAndSize.Location.X);
                writer.WriteEndElement();
                writer.WriteStartElement("LocationY");
                writer.WriteValue(MyElevationSetting.DefaultLocationAndSize.Location.Y);
                writer.WriteEndElement();
                writer.WriteStartElement("SizeWidth");
                writer.WriteValue(MyElevationSetting.DefaultLocationAndSize.Size.Width);
                writer.WriteEndElement();

                writer.WriteStartElement("WasMaximized");
                writer.WriteValue(MyElevationSetting.DefaultLocationAndSize.WasMaximized);
                writer.WriteEndElement();
                writer.WriteStartElement("SizeHeight");
                writer.WriteValue(MyElevationSetting.DefaultLocationAndSize.Size.Height);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }


            

            // The countdown key is lowercase in both the elevation and speed blocks.
            writer.WriteStartElement("countdown");
            writer.WriteValue(MyElevationSetting.countDown);
            writer.WriteEndElement();

            // Closes ElevationSettings.
            writer.WriteEndElement();

            // Its child names match the ones load reads: speedvalue, speedunit, acceleration and
            // countdown.
            writer.WriteStartElement("SpeedSettings");
            writer.WriteStartElement("speedvalue");
            writer.WriteValue(MySpeedSetting.speedValue);
            writer.WriteEndElement();

            writer.WriteStartElement("speedunit");
            writer.WriteValue(MySpeedSetting.speedUnit);
            writer.WriteEndElement();

            writer.WriteStartElement("acceleration");
            writer.WriteValue(MySpeedSetting.acceleration);
            writer.WriteEndElement();

            

            writer.WriteStartElement("countdown");
            writer.WriteValue(MySpeedSetting.countDown);
            writer.WriteEndElement();
            if (MySpeedSetting.DefaultLocationAndSize != null)
            {
                writer.WriteStartElement("DefaultLocationAndSize");
                writer.WriteStartElement("LocationX");
                writer.WriteValue(MySpeedSetting.DefaultLocationAndSize.Location.X);
                writer.WriteEndElement();
                writer.WriteStartElement("LocationY");
                writer.WriteValue(MySpeedSetting.DefaultLocationAndSize.Location.Y);
                writer.WriteEndElement();
                writer.WriteStartElement("SizeWidth");
                writer.WriteValue(MySpeedSetting.DefaultLocationAndSize.Size.Width);
                writer.WriteEndElement();

                writer.WriteStartElement("WasMaximized");
                writer.WriteValue(MySpeedSetting.DefaultLocationAndSize.WasMaximized);
                writer.WriteEndElement();
                writer.WriteStartElement("SizeHeight");
                writer.WriteValue(MySpeedSetting.DefaultLocationAndSize.Size.Height);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            
            // Closes SpeedSettings.
            writer.WriteEndElement();            

            // Closes Root.
            writer.WriteEndElement();
            writer.WriteEndDocument();
            // Close flushes the buffered output to the file. Without it the document could be left
            // incomplete on disk.
            writer.Close();

            // Cultures are restored before handlers run, as in load.
            System.Threading.Thread.CurrentThread.CurrentUICulture = oldCultureInfoUI;
            System.Threading.Thread.CurrentThread.CurrentCulture = oldCultureInfo;

            if (this.ConfigChanged != null)
                this.ConfigChanged(this);

        }
        




    }

}
