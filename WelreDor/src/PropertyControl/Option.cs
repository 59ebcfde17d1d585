/*
 * Describes a configurable option with its number, titles per culture, value format, version info,
 * value dictionaries per culture and admin and user side-effect lists, and writes it to and reads
 * it from XML. Option.Serialize writes an Option element with child elements. The static
 * Option.Deserialize finds each of those children by name, so their order does not matter on
 * reading, but the names must match exactly. Format holds the scaling numbers, the dimension, the
 * table kind, a device table and a preferred unit, and reads and writes its own Format child
 * element. Parsing uses int.Parse, bool.Parse and attribute indexers without checks, so a missing
 * attribute or a malformed number throws instead of giving a default.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Xml;
using WelreDor.PropertyControl;
using System.Windows.Forms;

namespace WelreDor.PropertyControl
{
    public class Option
    {
       

        /// <summary>
        /// A public field, unlike the private My* state, but it is still written as the isAdmin
        /// attribute and restored by Deserialize.
        /// </summary>
        public bool isAdmin;
        /// <summary>
        /// Format stores this table kind and writes it by enum name. Renaming a member therefore
        /// stops existing XML from reading, because Enum.Parse matches names case-sensitively.
        /// </summary>
        public enum EnumTableInfo
        {
            dictionary,dictionaryMinMax,dictionaryFiltered,deviceTable,deviceTableNoneEx,
            notSet
        }
        private int MyOptionNumber;
        
        
        private Dictionary<string, string> MyTitles;
        private Format MyFormat;
        private bool MyConfirmSet;
        private int MyPriority;
        private VersionInfo MyVersionInfo;
        private string MyCategoryID;
        private bool MyGetter;
        private bool MySetter;
        
        private Dictionary<string,Dictionary<int,string>> MyDictionary; // multiple dictionaries to deal with different languages

        /// <summary>
        /// Each side-effect list holds integers, written one per Effect element. Both lists must be
        /// non-null when Serialize runs, because it iterates them without a check.
        /// </summary>
        private List<int> MySideEffectsUser;
        private List<int> MySideEffectsAdmin;

        /// <summary>
        /// Writes the scalar settings as attributes, then the child elements. Format and
        /// VersionInfo are left out when null. MyTitles, MyDictionary and both side-effect lists
        /// are iterated directly, so they must be non-null. Booleans come out as True or False,
        /// which bool.Parse reads back.
        /// </summary>
        public void Serialize(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("Option");
            writer.WriteAttributeString("Number", MyOptionNumber.ToString());
            writer.WriteAttributeString("ConfirmSet", MyConfirmSet.ToString());
            writer.WriteAttributeString("Priority", this.Priority.ToString());
            writer.WriteAttributeString("Getter", this.Getter.ToString());
            writer.WriteAttributeString("isAdmin", this.isAdmin.ToString());
            writer.WriteAttributeString("CategoryId", MyCategoryID);
            writer.WriteAttributeString("Setter", MySetter.ToString());

            // Leaving out a null Format here matches Format.Deserialize, which returns null when
            // no Format child exists.
            if (this.Format != null)
            {
                this.Format.Serialize(writer);
            }
            writer.WriteStartElement("Titles");
            // Each title becomes a Title element keyed by culture, with the text as its content.
            // Deserialize rebuilds the same map from these elements.
            foreach (string culture in MyTitles.Keys)
            {
                writer.WriteStartElement("Title");
                writer.WriteAttributeString("Key", culture);
                writer.WriteValue(MyTitles[culture]);
                writer.WriteEndElement();
            }
            writer.WriteEndElement(); // Titles Closed
            if (this.VersionInfo != null)
            {
                MyVersionInfo.Serialize(writer);
            }
            // This element name must stay identical to the one Deserialize selects. Otherwise
            // SelectSingleNode returns null and reading throws.
            writer.WriteStartElement("Ditionaries");
            foreach (string culture in MyDictionary.Keys)
            {
                writer.WriteStartElement("Dictionary");
                writer.WriteAttributeString("Key", culture);
                // Inner keys are integers, written with ToString and read back with int.Parse. For
                // example, entry 3 with the text Off becomes an Element with Key 3 and the content
                // Off.
                foreach (int entry in MyDictionary[culture].Keys)
                {
                    writer.WriteStartElement("Element");
                    writer.WriteAttributeString("Key", entry.ToString());
                    writer.WriteValue(MyDictionary[culture][entry]);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement(); // Dictionary closed
            }
            writer.WriteEndElement(); // Ditionaries closed

            // Admin effects are written before user effects, but Deserialize finds both elements
            // by name, so this order is not relied on.
            writer.WriteStartElement("SidEffectsAdmin");
            foreach (int sideEffect in MySideEffectsAdmin)
            {
                writer.WriteStartElement("Effect");
                // WriteValue writes the integer as element text, which Deserialize reads back from
                // InnerText with int.Parse.
                writer.WriteValue(sideEffect);
                writer.WriteEndElement();
            }
            writer.WriteEndElement(); // SideEffects closed
            writer.WriteStartElement("SidEffectsUser");
            foreach (int sideEffect in MySideEffectsUser)
            {
                writer.WriteStartElement("Effect");
                writer.WriteValue(sideEffect);
                writer.WriteEndElement();
            }
            writer.WriteEndElement(); // SideEffects closed

            writer.WriteEndElement(); // Option Closed
        }

        /// <summary>
        /// Expects node to be the parent of an Option element, not the Option element itself. A
        /// missing Format child yields null. The Titles, dictionaries and both side-effect elements
        /// must exist, because each lookup is dereferenced without a null check.
        /// </summary>
        public static Option Deserialize(int FileOptionVersion, XmlNode node)
        {
            XmlNode OptionNode = node.SelectSingleNode("Option");
            int number = int.Parse(OptionNode.Attributes["Number"].Value);
            // bool.Parse ignores case, so the True and False written by Serialize read back, but
            // any other text throws FormatException.
            bool confirmSet = bool.Parse(OptionNode.Attributes["ConfirmSet"].Value);

            int priority = int.Parse(OptionNode.Attributes["Priority"].Value);
            bool getter = bool.Parse(OptionNode.Attributes["Getter"].Value);
            bool setter = bool.Parse(OptionNode.Attributes["Setter"].Value);
            bool isAdmin = bool.Parse(OptionNode.Attributes["isAdmin"].Value);
            string categorieId = OptionNode.Attributes["CategoryId"].Value;
            // Format and VersionInfo each search OptionNode for their own child element, so they
            // receive the Option element and not its parent.
            Format format = Format.Deserialize(OptionNode);

            XmlNode titlesNode = OptionNode.SelectSingleNode("Titles");
            Dictionary<string, string> titles = new Dictionary<string, string>();
            // Every child of Titles is taken as a Title with a Key attribute. A repeated key would
            // make Dictionary.Add throw ArgumentException, but Serialize writes each key once
            // because it reads them from a dictionary.
            foreach (XmlNode titleNode in titlesNode.ChildNodes)
            {
                string key = titleNode.Attributes["Key"].Value;
                string value = titleNode.InnerText;
                titles.Add(key, value);
            }


            VersionInfo versionInfo = VersionInfo.Deserialize(OptionNode);
            // Ditionary
            
            Dictionary<string,Dictionary<int,string>> dictionary = new Dictionary<string,Dictionary<int,string>>();
            XmlNode DictionaryList = OptionNode.SelectSingleNode("Ditionaries");
            foreach (XmlNode DictionaryEntry in DictionaryList.ChildNodes)
            {
                string key = DictionaryEntry.Attributes["Key"].Value;
                Dictionary<int, string> dict = new Dictionary<int, string>();
                // Only Element children are read here, while the title and side-effect loops take
                // every child node. Non-element nodes in those sections, such as comments, are
                // therefore parsed as entries.
                foreach (XmlNode Element in DictionaryEntry.SelectNodes("Element"))
                {
                    string num = Element.Attributes["Key"].Value;
                    string value = Element.InnerText;
                    dict.Add(int.Parse(num), value);
                }
                dictionary.Add(key, dict);
            }

            // SideEffectAdmin
            List<int> SideEffectsAdmin = new List<int>();
            XmlNode SideEffectsAdminList = OptionNode.SelectSingleNode("SidEffectsAdmin");
            // Each child's InnerText is parsed as an int, so an empty Effect element makes
            // int.Parse throw.
            foreach (XmlNode SideEffect in SideEffectsAdminList.ChildNodes)
            {
                SideEffectsAdmin.Add(int.Parse(SideEffect.InnerText));
            }

            // SideEffectUser
            List<int> SideEffectsUser = new List<int>();
            XmlNode SideEffectsUserList = OptionNode.SelectSingleNode("SidEffectsUser");
            foreach (XmlNode SideEffect in SideEffectsUserList.ChildNodes)
            {
                SideEffectsUser.Add(int.Parse(SideEffect.InnerText));
            }


            // The arguments must follow the constructor's parameter order exactly. Several
            // neighbours share a type, such as getter, setter and confirmSet, so swapping two of
            // them would still compile.
            Option o = new Option(number, titles, format, versionInfo, categorieId, getter, setter, confirmSet,priority,dictionary,SideEffectsUser,SideEffectsAdmin,isAdmin);
            return o;
        }

        public int OptionNumber
        {
            get { return MyOptionNumber; }
        }
        /// <summary>
        /// Dictionary, which contains the reading titles/titles from all dictionaries in the profile
        /// </summary>
        public Dictionary<string, string> Titles
        {
            // Returns the live map, so edits made through it appear in later Serialize calls.
            get { return MyTitles; }
        }

        /// <summary>
        /// Settable so a caller can replace the format. Setting it to null makes Serialize leave
        /// out the Format element.
        /// </summary>
        public Format Format
        {
            get { return MyFormat; }
            set { MyFormat = value; }
        }

        public bool ConfirmSet
        {
            get { return MyConfirmSet;  }
            set { MyConfirmSet = value;  }
        }

        public int Priority
        {
            get { return MyPriority; }
        }

        public VersionInfo VersionInfo
        {
            get { return MyVersionInfo; }
        }
        public string CategoryID
        {
            get { return MyCategoryID; }
        }
        public bool Getter
        {
            get { return MyGetter; }
        }
        public bool Setter
        {
            get { return MySetter; }
        }

        /// <summary>
        /// Dictionarys, one for every language contained in the profile.
        /// </summary>
        public Dictionary<string, Dictionary<int, string>> Dictionary
        {
            get { return MyDictionary; }
            // Replacing the dictionaries with null makes Serialize throw, because it iterates
            // MyDictionary without a check.
            set { MyDictionary = value; }
        }

        public List<int> SideEffectsUser
        {
            // Returns the stored list itself, so adding to it changes what Serialize writes.
            get { return MySideEffectsUser; }
        }
        public List<int> SideEffectsAdmin
        {
            get { return MySideEffectsAdmin; }
        }

        /// <summary>
        /// Constructor to create a new Option Object
        /// </summary>
        /// <param name="optionNumber"></param>
        /// <param name="titles">Dictionary, which contains the reading titles/titles from all dictionaries in the profile</param>
        /// <param name="format">Describes the Format image of the serialized option value</param>
        /// <param name="versionInfo">Contains the supported versions and min / max value </param>
        public Option(int optionNumber, Dictionary<string, string> titles, Format format, VersionInfo versionInfo, string categoryId, bool getter, bool setter, bool confirmSet, int priority, Dictionary<string,Dictionary<int,string>> dictionary, List<int> sideEffectsUser, List<int> sideEffectsAdmin, bool isAdmin)
        {
            // All collections are stored by reference and not copied, so the caller and the Option
            // share them.
            MyPriority = priority;
            MyOptionNumber = optionNumber;
            MyTitles = titles;
            MyFormat = format;
            MyVersionInfo = versionInfo;
            MyCategoryID = categoryId;
            MyGetter = getter;
            MySetter = setter;
            MyDictionary = dictionary;
            
            MySideEffectsUser = sideEffectsUser;
            MySideEffectsAdmin = sideEffectsAdmin;
            this.isAdmin = isAdmin;

            MyConfirmSet = confirmSet;

           
        }

       

    }

    /// <summary>
    /// Holds scaling numbers, a Dimension resolved from an id string, the table kind, a list of
    /// device table entries and a preferred unit name. It reads and writes all of these through a
    /// Format element.
    /// </summary>
    public class Format
    {
        public long Factor;
        public long Divisor;
        public int MinIntegralDigits;
        public Dimension Dimension;
        public float Step;
        public Option.EnumTableInfo TableInfo;
        public List<int> DeviceTable;
        /// <summary>
        /// Both constructors set this to true.
        /// </summary>
        public bool StepSet;
        public String PreferedDimensionUnit;

        /// <summary>
        /// Takes the step explicitly instead of deriving it from factor and divisor, and
        /// Deserialize uses this form. dimensionId is passed on unchanged, with no null fallback.
        /// </summary>
        public Format(long factor, long divisor, string dimensionId, Option.EnumTableInfo tableInfo, float step, int minIntegralDigits)
        {
            MinIntegralDigits = minIntegralDigits;
            Divisor = divisor;
            this.Factor = factor;
            Dimension = Dimension.getDimensionByString(dimensionId, step);
            this.Step = step;
            StepSet = true;
            TableInfo = tableInfo;
            DeviceTable = new List<int>();
            // Speed, length and time get fixed preferred units. Every other dimension falls back
            // to its standard unit.
            if (Dimension.DimensionType == Dimension.Dimensions.speed)
            {
                PreferedDimensionUnit = "km/h";
            }
            else if (Dimension.DimensionType == Dimension.Dimensions.length)
            {
                PreferedDimensionUnit = "km";
            }
            else if (Dimension.DimensionType == Dimension.Dimensions.time)
            {
                PreferedDimensionUnit = "h";
            }
            else
            {
                PreferedDimensionUnit = Dimension.standardUnit;
            }
        }

        /// <summary>
        /// Derives Step as factor divided by divisor in double precision, then narrows it to float.
        /// For example, factor 1 and divisor 10 give 0.1. A zero divisor gives Infinity or NaN
        /// instead of an exception, because the division is floating point.
        /// </summary>
        public Format(long factor, long divisor, string dimensionId, Option.EnumTableInfo tableInfo, int minIntegralDigits)
        {
            MinIntegralDigits = minIntegralDigits;
            Divisor = divisor;
            this.Factor = factor;
            Step = (float)((double)factor / (double)divisor);

            // A null id is replaced by tableIndex before the dimension lookup.
            if (dimensionId != null)
            {
                Dimension = Dimension.getDimensionByString(dimensionId, Step);
            }
            else
            {
                Dimension = Dimension.getDimensionByString("tableIndex", Step);
            }
            StepSet = true;

            TableInfo = tableInfo;
            DeviceTable = new List<int>();
            if (Dimension.DimensionType == Dimension.Dimensions.speed)
            {
                PreferedDimensionUnit = "km/h";
            }
            else if (Dimension.DimensionType == Dimension.Dimensions.length)
            {
                PreferedDimensionUnit = "km";
            }
            else if (Dimension.DimensionType == Dimension.Dimensions.time)
            {
                PreferedDimensionUnit = "h";
            }
            else
            {
                PreferedDimensionUnit = Dimension.standardUnit;
            }
        }

        /// <summary>
        /// The step is written with an en-US number format whose group separator is cleared. It
        /// therefore uses a period and no grouping whatever the machine's culture. Integer fields
        /// use plain ToString.
        /// </summary>
        public void Serialize(XmlWriter writer)
        {
            System.Globalization.NumberFormatInfo provider = new System.Globalization.CultureInfo("en-US", false).NumberFormat;
            provider.NumberGroupSeparator = "";
            writer.WriteStartElement("Format");
            writer.WriteAttributeString("Factor", Factor.ToString());
            writer.WriteAttributeString("minIntegralDigits", MinIntegralDigits.ToString());
            writer.WriteAttributeString("Divisor", Divisor.ToString());
            // The DimensionType enum name is later passed back to the constructor as dimensionId.
            // Reading therefore depends on getDimensionByString accepting that name.
            writer.WriteAttributeString("DimensionType", (Dimension.DimensionType).ToString());
            writer.WriteAttributeString("TableInfo", Enum.GetName(typeof(Option.EnumTableInfo), TableInfo));

            // Writes the Dimension's step, not this Format's Step field, and Deserialize passes it
            // back as the step argument. A small value may print in exponent form, for example
            // 1E-05.
            writer.WriteAttributeString("StepFromDeviceUnitToStandardUnit", Dimension.stepfromDeviceUnitToStandardUnit.ToString(provider));

            writer.WriteAttributeString("PreferedDimensionUnit", PreferedDimensionUnit);
            // The DeviceTable element is written even when the list is null or empty, so
            // Deserialize finds it for any XML this method wrote.
            writer.WriteStartElement("DeviceTable");
            if (DeviceTable != null)
            {
                foreach (int device in DeviceTable)
                {
                    writer.WriteStartElement("Entry");
                    writer.WriteValue(device.ToString());
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
            writer.WriteEndElement(); // closed 

        }

        /// <summary>
        /// Takes the Option element and returns null when it has no Format child. Any other missing
        /// attribute or child element throws.
        /// </summary>
        public static Format Deserialize(XmlNode optionNode)
        {
            XmlNode formatNode = optionNode.SelectSingleNode("Format");
            if (formatNode == null)
            {
                return null;
            }

            long factor = long.Parse(formatNode.Attributes["Factor"].Value);
            long divisor = long.Parse(formatNode.Attributes["Divisor"].Value);
            int minIntegralDigits = int.Parse(formatNode.Attributes["minIntegralDigits"].Value);
            string dimensionType = formatNode.Attributes["DimensionType"].Value;
            // Enum.Parse is case-sensitive here and throws on a name that is not in EnumTableInfo.
            Option.EnumTableInfo TableInfo = (Option.EnumTableInfo)Enum.Parse(typeof(Option.EnumTableInfo), formatNode.Attributes["TableInfo"].Value);
            System.Globalization.NumberFormatInfo provider = new System.Globalization.CultureInfo("en-US").NumberFormat; 
            provider.NumberGroupSeparator = "";
            // Parsed with the same en-US settings used when writing it. AllowExponent is needed
            // because float.ToString can produce exponent form.
            float stepfromDeviceUnitToStandardUnit = float.Parse(formatNode.Attributes["StepFromDeviceUnitToStandardUnit"].Value, System.Globalization.NumberStyles.Number | System.Globalization.NumberStyles.AllowExponent, provider);

            // Uses the explicit-step constructor, so Step comes from the stored attribute and is
            // not recomputed from factor and divisor.
            Format format = new Format(factor, divisor, dimensionType, TableInfo, stepfromDeviceUnitToStandardUnit, minIntegralDigits);
            
            // Overwrites the unit the constructor picked with the stored one, so a saved
            // preference survives being written and read back.
            format.PreferedDimensionUnit = formatNode.Attributes["PreferedDimensionUnit"].Value;
            XmlNode deviceTable = formatNode.SelectSingleNode("DeviceTable");
            // Enumerating an XmlNode walks its children. Each entry's text is parsed as an int and
            // appended to the empty list the constructor created.
            foreach (XmlNode device in deviceTable)
            {
                format.DeviceTable.Add(int.Parse(device.InnerText));
            }
            return format;
        }

    }

    
}
