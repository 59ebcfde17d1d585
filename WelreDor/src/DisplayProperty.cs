/*
 * Binds one device option to a Windows Forms value control and translates between the device's
 * integer values and the text a user sees. RefreshValues picks and fills the control from the
 * option's Getter/Setter flags and Format.TableInfo: a numeric up-down, a write-only combo holding
 * a reset entry, or a combo listing table or dictionary entries. GetDisplayStringValue turns a
 * device integer into text through a language-keyed dictionary or a unit conversion, and
 * getDeviceValueFromString reverses that when the user edits the control. The edit handlers store
 * the parsed integer, mark the value dirty when it differs from LastKnownDeviceValue and raise
 * ControlValueChanged. XML serialization writes the control's current integer plus the option, and
 * deserialization rebuilds the property through MakeProperty.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GeneralSources.Observer.Complex;
using WelreDor.PropertyControl;
using System.Windows.Forms;
using System.Globalization;
using System.Threading;
using System.Resources;
using System.Xml;
using System.Drawing;
using System.Reflection;
using System.Collections;
using GeneralSources.ListView;

namespace WelreDor 
{

    /// <summary>
    /// Instances come only from MakeProperty, since the constructor is private; each one owns a
    /// single combo box and a single numeric up-down that are reused on every refresh.
    /// </summary>
    public class DisplayProperty : Subject
    {
        private bool MyErrorSet = false;
        public bool ErrorSetOccured
        {
            get {return MyErrorSet; }
            set { MyErrorSet = value; }
        }

        /// <summary>
        /// Colour offered to the display for a failed set; this class only stores it and does not
        /// apply it itself.
        /// </summary>
        public Color ColorErrorSet = Color.Tomato;

        public string GroupId = null;

        /// <summary>
        /// The value most recently reported by the device; the edit handlers compare the control's
        /// parsed value against it to decide dirtiness, and the constructor overwrites the
        /// int.MaxValue start value.
        /// </summary>
        public int LastKnownDeviceValue = int.MaxValue;
        private Option MyOption                = null;
        public Option Option
        {
            get {return MyOption;}
        }
        /// <summary>
        /// Prefixes "A" for admin options and "U" for user options, so admin option 12 reads "A12".
        /// </summary>
        public string OptionsNumberText
        {
            get { return (MyOption.isAdmin? "A" : "U")+ MyOption.OptionNumber.ToString(); }
        }
        private Uri MyHtmlOptionDescription    = null;
        public Uri HtmlOptionDescription
        {
            get {return MyHtmlOptionDescription;}
        }
        /// <summary>
        /// Set by the edit handlers whenever the parsed control value differs from
        /// LastKnownDeviceValue, and cleared again when the two match.
        /// </summary>
        private bool MyValueIsDirty    = false;
        public bool ValueIsDirty
        {
            get 
            {
                return MyValueIsDirty;
            }
            set
            { 
                MyValueIsDirty = value; 
            }
        }

        private int MyMinValue                 = 0;
        /// <summary>
        /// Options without a Setter report 0 here whatever range was stored, so their controls and
        /// serialized files get a fixed lower bound.
        /// </summary>
        public int MinValue 
        {
            get  
            {
                if (!Option.Setter)     return 0;
                else                    return MyMinValue; 
            }
        }
        private int MyMaxValue                 = 0;
        /// <summary>
        /// Options without a Setter report int.MaxValue here, which pairs with MinValue returning 0
        /// for them.
        /// </summary>
        public int MaxValue 
        {
            get 
            {
                if (!Option.Setter)     return int.MaxValue;
                else                    return MyMaxValue; 
            }
        }

        /// <summary>
        /// Points at valueCombo, valueNumeric or, after ConvertValueControlToLabel, a Label; stays
        /// null when RefreshValues finds an option that is neither Getter nor Setter.
        /// </summary>
        internal Control valueControl = null;

        /// <summary>
        /// Background used for controls the user may not edit, as chosen in RefreshValues and
        /// RefreshValueControlEnabled.
        /// </summary>
        private Color ColorDisabledControl = Color.LightGray;

        public int newDeviceIntValueFromValueControl
        {
            get 
            {
                return getDeviceIntValueFromValueControl();
            }
        }

        private int MyNewDeviceValueToBeSet = 0;
        /// <summary>
        /// Stored for callers only; nothing in this class reads or writes it apart from the
        /// accessors.
        /// </summary>
        public int NewDeviceValueToBeSet
        {
            get { return MyNewDeviceValueToBeSet; }
            set { MyNewDeviceValueToBeSet = value; }
        }

        /* Serialize an object when writing a file */
        public void SerializeDisplayProperty(XmlWriter writer)
        {
            // Writes a Property element with attributes first and child elements after, which is
            // the order XmlWriter requires; DeserializeDisplayProperty reads the same names back.
            writer.WriteStartElement("Property");            
            writer.WriteAttributeString("GroupId", GroupId);
            if (HtmlOptionDescription != null)
            {
                writer.WriteAttributeString("HtmlDescriptionUri", HtmlOptionDescription.ToString());
            }
            // Uses the MinValue/MaxValue properties, so an option without a Setter is saved as 0
            // and int.MaxValue rather than its stored range.
            writer.WriteAttributeString("MinValue", MinValue.ToString());
            writer.WriteAttributeString("MaxValue", MaxValue.ToString());
            // Saves the integer the control currently holds, so an edit not yet sent to the device
            // is kept in the file.
            int deviceValue = getDeviceIntValueFromValueControl();
            writer.WriteStartElement("Value");
            writer.WriteValue(deviceValue);
            writer.WriteEndElement();
            // The option writes its own content inside this Property element, and
            // Option.Deserialize later reads it from the same node.
            Option.Serialize(writer);

            writer.WriteEndElement();
        }

        /* Deserialize an object when reading a file */
        public static DisplayProperty DeserializeDisplayProperty(int fileOptionVersion, XmlNode node, bool adminpwSet)
        {
            // GroupId, MinValue, MaxValue and the Value child must all be present; a missing one
            // ends in a null dereference rather than a default.
            string groupId = node.Attributes["GroupId"].Value;
            int mappedValue = int.Parse(node.SelectSingleNode("Value").InnerText);
            // The description URI is optional; when it is absent, the constructor searches the
            // html folder next to the executable for a matching file.
            XmlAttribute xmlAttribute = node.Attributes["HtmlDescriptionUri"] as XmlAttribute;
            Uri htmlUri = null;
            if (xmlAttribute != null)
            {
                htmlUri = new Uri(xmlAttribute.Value);
            }

            int minValue = int.Parse(node.Attributes["MinValue"].Value);
            int maxValue = int.Parse(node.Attributes["MaxValue"].Value);

            // The file's option version is passed through so Option can read older layouts of the
            // same node.
            Option option = Option.Deserialize(fileOptionVersion, node);
            DisplayProperty property = MakeProperty(option, htmlUri, minValue, maxValue, mappedValue, groupId, adminpwSet);
            return property;
        }

        /* Set the value control of a display property to be enabled/disabled. Is used by the 
         * DataToDisplay class whenentering/leaving admin password */
        public void SetValueControlEnabled(bool enabled)
        {
            // Used both when the admin password state changes and from RefreshValues.
            if (valueControl != null)
            {
                // The standard Enabled flag is set to true in both cases; the requested state goes
                // to MyOwnEnabled on the two custom control types.
                valueControl.Enabled = true;
                if (valueControl is MyOwnComboBox)
                {
                    ((MyOwnComboBox)valueControl).MyOwnEnabled = enabled;
                }
                if (valueControl is MyOwnNumericUpAndDown)
                {
                    ((MyOwnNumericUpAndDown)valueControl).MyOwnEnabled = enabled;
                }
            }
        }

        /* Set the value supplied from the device unit */
        public void setnewDeviceValue(int newValue)
        {
            // Records the device's value as the new reference for dirtiness and shows it as text;
            // CurrentDeviceIntValue_Control is not touched here.
            LastKnownDeviceValue = newValue;    
            if (valueControl != null)
            {
                valueControl.Text = GetDisplayStringValue(newValue);
            }
        }

        /* Get the last value set by the Value control */
        private int CurrentDeviceIntValue_Control
        {
            get { return CurrentDeviceIntValue_Control_Temp; }
            set { CurrentDeviceIntValue_Control_Temp = value; }
        }
        /// <summary>
        /// Holds the integer last parsed from or written to the control; serialization, UnitChanged
        /// and the parameterless RefreshValues read it.
        /// </summary>
        int CurrentDeviceIntValue_Control_Temp = int.MaxValue;

        /* Calculate the value to be set: Currential property set by the value control into a int value */
        public int getDeviceIntValueFromValueControl()
        {
            // Returns the stored integer without parsing the control's text again, so text typed
            // since the last handler run is not included.
            return CurrentDeviceIntValue_Control;     
        }
        
        /* Refresh the value control of a display value with the value of the device */
        public void setValueControlToLastKnownDeviceValue()
        {
            // Discards any edit shown in the control by redisplaying the device value; the stored
            // control integer and the dirty flag are left as they are.
            if (valueControl != null)
            {
                valueControl.Text = GetDisplayStringValue(LastKnownDeviceValue);
            }
        }

        /* get an integer value from a string */
        private bool getDeviceValueFromString(string stringValue, out int intValue)
        {
            // Builds a fresh format for the UI culture with grouping removed, so it matches what
            // GetDisplayStringValue produces and "1234.5" round-trips without a group separator.
            NumberFormatInfo nfi = new CultureInfo(Thread.CurrentThread.CurrentUICulture.IetfLanguageTag, false).NumberFormat;
            nfi.NumberGroupSeparator = "";

            // A write-only option is shown as a combo holding the reset text and an empty entry:
            // any non-empty text maps to 0 and empty text maps to 1, the inverse of
            // GetDisplayStringValue for such options.
            if (!(MyOption.Getter) && (MyOption.Setter))
            {
                if (stringValue != "")
                {
                    intValue = (int)0;
                    return true;
                }
                else
                {
                    intValue = (int)1;
                    return true;
                }
            }

            // Dictionary lookup tries the UI language key, then the "" key, then "en", then the
            // first table; only the first key that exists is searched, and text not found there
            // falls through to numeric parsing.
            intValue = 0;
            if ((MyOption.Dictionary) != null && (MyOption.Dictionary.ContainsKey(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName)))
            {
                // Reverse lookup by value: the first key whose text equals stringValue exactly
                // wins, so duplicate texts resolve to whichever key enumeration reaches first.
                Dictionary<int, string> localTable = MyOption.Dictionary[Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName];
                foreach (int key in localTable.Keys)
                {
                    if (localTable[key].Equals(stringValue))
                    {
                        intValue = key;
                        return true;
                    }
                }
            }
            else if ((MyOption.Dictionary) != null && (MyOption.Dictionary.ContainsKey("")))
            {
                Dictionary<int, string> localTable = MyOption.Dictionary[""];
                foreach (int key in localTable.Keys)
                {
                    if (localTable[key].Equals(stringValue))
                    {
                        intValue = key;
                        return true;
                    }
                }
            }
            else if ((MyOption.Dictionary) != null && (MyOption.Dictionary.ContainsKey("en")))
            {
                Dictionary<int, string> localTable = MyOption.Dictionary["en"];
                foreach (int key in localTable.Keys)
                {
                    if (localTable[key].Equals(stringValue))
                    {
                        intValue = key;
                        return true;
                    }
                }
            }
            else if ((MyOption.Dictionary) != null && MyOption.Dictionary.Count > 0)
            {
                 // The first table in enumeration order is used; the branch's Count check
                 // guarantees MoveNext finds one.
                 Dictionary<string, Dictionary<int, string>>.ValueCollection valueColl = MyOption.Dictionary.Values;
                IEnumerator enumerator = valueColl.GetEnumerator();
                enumerator.MoveNext();
                Dictionary<int, string> localTable = (Dictionary<int, string>)enumerator.Current;
                foreach (int key in localTable.Keys)
                {
                    if (localTable[key].Equals(stringValue))
                    {
                        intValue = key;
                        return true;
                    }
                }
            }

            double doubleValue = 0;
            // Text that is neither a dictionary entry nor a number in the UI culture's format is
            // rejected, and intValue stays 0.
            if (!double.TryParse(stringValue, System.Globalization.NumberStyles.Number, nfi, out doubleValue))
            {
                return false;
            }
            if (MyOption.Format != null)
            {
                // Converts from the displayed unit to the standard unit, then divides by Factor
                // and multiplies by Divisor; with Factor 1, Divisor 10 and equal units, "2.5"
                // becomes 25.
                double temp = (MyOption.Format.Dimension.convertUnitXtoUnitY(MyOption.Format.PreferedDimensionUnit, MyOption.Format.Dimension.standardUnit, doubleValue) / (float)MyOption.Format.Factor * (float)MyOption.Format.Divisor);
                // Rounds to a whole device step, so 2.54 with Divisor 10 gives 25.4 and then 25.
                temp = Math.Round(temp, 0);
                // Only the upper end is clamped; values above int.MaxValue become int.MaxValue.
                intValue = (int)((temp > int.MaxValue) ? int.MaxValue : temp);
            }
            else
            {
                // Without a Format the number is used as-is, with the fraction dropped by the int
                // cast.
                intValue = (int)((doubleValue > int.MaxValue) ? int.MaxValue : doubleValue);
            }
            return true;
        }

        /* Apply the unit selected in the unit control */
        public void UnitChanged(bool adminPwSet)
        {
            // Only options with a Format have units, so there is nothing to change otherwise.
            if (Option.Format == null) return;
            // Reads the device integer before switching units, so the same device value can be
            // redisplayed in the new unit.
            int deviceIntValue = getDeviceIntValueFromValueControl();
            Option.Format.PreferedDimensionUnit = UnitControl.Text;
            // Both control types need their decimal places recomputed for the new unit before the
            // value is redrawn.
            if (valueControl is MyOwnNumericUpAndDown)
            {
                ((MyOwnNumericUpAndDown)valueControl).DecimalDigits = Option.Format.Dimension.getDigitPrecisionForUnit(Option.Format.PreferedDimensionUnit, Option.Format.Step);
            }
            if (valueControl is MyOwnComboBox && ((MyOwnComboBox)valueControl).ListMode)
            {
                ((MyOwnComboBox)valueControl).DecimalDigits = Option.Format.Dimension.getDigitPrecisionForUnit(Option.Format.PreferedDimensionUnit, Option.Format.Step);
            }

            // The flag makes the change handlers ignore the events fired while RefreshValues
            // refills the control, so redrawing is not taken as a user edit that marks the value
            // dirty.
            UnitChangedFlag = true;
            RefreshValues(deviceIntValue, adminPwSet);
            UnitChangedFlag = false;
        }

        /* change the control of a display property */
        public void ConvertValueControlToLabel()
        {
            // Only the reference changes: the Label is not placed in any container here, and the
            // handlers stay attached to the old control.
            if (valueControl != null)
            {
                Label temp = new Label();
                temp.Text = valueControl.Text;
                valueControl = temp;
            }
        }

        /* refresh the value control of a display property */
        public void RefreshValueControl(int newDeviceIntValue)
        {
            // Stores the integer first so later reads of getDeviceIntValueFromValueControl return
            // it even if the control rejects the text.
            CurrentDeviceIntValue_Control = newDeviceIntValue;

            // Selecting by display text relies on GetDisplayStringValue producing exactly the
            // strings that RefreshValues put in the list.
            if (valueControl is MyOwnComboBox)
            {
                ((MyOwnComboBox)valueControl).SelectedItem = GetDisplayStringValue(newDeviceIntValue);
            }
            else if (valueControl is MyOwnNumericUpAndDown)
            {
                // This is a fresh copy of the culture's NumberFormatInfo, so clearing the
                // separator does not change the thread culture.
                NumberFormatInfo nfi = new CultureInfo(Thread.CurrentThread.CurrentUICulture.IetfLanguageTag, false).NumberFormat;
                nfi.NumberGroupSeparator = "";
                ((MyOwnNumericUpAndDown)valueControl).min = double.Parse(GetDisplayStringValue(MinValue), nfi);
                ((MyOwnNumericUpAndDown)valueControl).max = double.Parse(GetDisplayStringValue(MaxValue), nfi);
                ((MyOwnNumericUpAndDown)valueControl).value = double.Parse(GetDisplayStringValue(newDeviceIntValue), nfi);
                // Options without a Format keep the step that RefreshValues set.
                if (Option.Format != null)
                {
                    ((MyOwnNumericUpAndDown)valueControl).Step = Option.Format.Dimension.getCurrentStepfromUnit(Option.Format.PreferedDimensionUnit);
                }
            }
            else if (valueControl != null)
            {
                // Any other control, such as the Label from ConvertValueControlToLabel, simply
                // gets the text.
                valueControl.Text = GetDisplayStringValue(newDeviceIntValue);
            }
        }

        /* get the string representation of an int value */
        public string GetDisplayStringValue(int i)
        {
            // Tries the UI language key, then "", then "en", then "de"; only the first key present
            // is consulted, and a value missing from that table falls through to numeric
            // formatting.
            if (MyOption.Dictionary != null && (MyOption.Dictionary.ContainsKey(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName)))
            {
                Dictionary<int, string> localTable = MyOption.Dictionary[Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName];
                if (localTable.ContainsKey(i))
                {
                    return localTable[i];
                }
            }
            else if (MyOption.Dictionary != null && (MyOption.Dictionary.ContainsKey("")))
            {
                Dictionary<int, string> localTable = MyOption.Dictionary[""];
                if (localTable.ContainsKey(i))
                {
                    return localTable[i];
                }
            }
            else if (MyOption.Dictionary != null && (MyOption.Dictionary.ContainsKey("en")))
            {
                Dictionary<int, string> localTable = MyOption.Dictionary["en"];
                if (localTable.ContainsKey(i))
                {
                    return localTable[i];
                }
            }
            else if (MyOption.Dictionary != null && (MyOption.Dictionary.ContainsKey("de")))
            {
                Dictionary<int, string> localTable = MyOption.Dictionary["de"];
                if (localTable.ContainsKey(i))
                {
                    return localTable[i];
                }
            }

            // Grouping is removed here and in the parsers so the "N" output parses back with
            // double.Parse under the same culture.
            NumberFormatInfo nfi = new CultureInfo(Thread.CurrentThread.CurrentUICulture.IetfLanguageTag, false).NumberFormat;
            nfi.NumberGroupSeparator = "";
            if (MyOption.Format != null)
            {
                // Decimal places follow the preferred unit and the option's step; without a Format
                // the culture's default number of digits stays.
                nfi.NumberDecimalDigits = ((int)MyOption.Format.Dimension.getDigitPrecisionForUnit(MyOption.Format.PreferedDimensionUnit, MyOption.Format.Step));
            }
            if ((MyOption.Format != null) && (!MyOption.Format.PreferedDimensionUnit.Equals("")))
            {
                // Device value times Factor divided by Divisor gives the standard-unit amount,
                // which is then converted to the preferred unit; with Factor 1 and Divisor 10, 25
                // becomes 2.5.
                double value = MyOption.Format.Dimension.convertUnitXtoUnitY(MyOption.Format.Dimension.standardUnit, MyOption.Format.PreferedDimensionUnit, ((double)i * ((double)MyOption.Format.Factor) / (MyOption.Format.Divisor)));
                string returnValue = value.ToString("N", nfi);
                return returnValue;
            }
            else if ((MyOption.Format == null) && !MyOption.Getter)
            {
                // A write-only option without a Format shows 0 as the localized reset text and
                // every other value as empty text, matching the write-only mapping in
                // getDeviceValueFromString.
                if (i != 0) return "";
                else return m_TextResourceManager.GetString("Reset");
            }
            else
            {
                return i.ToString("N", nfi);
            }
        }

        /// <summary>
        /// Each assigned unit control has its tab stop turned off; UnitChanged reads the selected
        /// unit from its Text.
        /// </summary>
        public Control UnitControl
        {
            get { return MyUnitControl; }
            set 
            { 
                MyUnitControl = value; 
                MyUnitControl.TabStop = false; 
            }
        }

        /// <summary>
        /// Re-runs the layout with the stored range and the control's current integer, for example
        /// after the admin password state changes.
        /// </summary>
        public void RefreshValues(bool adminPWSet)
        {
            RefreshValues(MyMinValue, MyMaxValue, getDeviceIntValueFromValueControl(), adminPWSet);
        }
        /// <summary>
        /// Used by UnitChanged to redraw a value captured before the unit switched.
        /// </summary>
        private void RefreshValues(int valueControlValue, bool adminPWSet)
        {
            RefreshValues(MyMinValue, MyMaxValue, valueControlValue, adminPWSet);
        }
        /// <summary>
        /// Stores the range, then builds the control from the option's TableInfo, wires handlers on
        /// the first run and applies enabled state and colours.
        /// </summary>
        public void RefreshValues(int minvalue, int maxvalue, int currentValue, bool AdminPWSet)
        {
            MyMinValue = minvalue;
            MyMaxValue = maxvalue;
            // Options without a table become a numeric up-down if readable, or a reset combo if
            // only writable.
            if (MyOption.Format == null || MyOption.Format.TableInfo == Option.EnumTableInfo.notSet)
            {
                if (MyOption.Getter)
                {
                    // Parse errors are swallowed, for example when a display string is not
                    // numeric, leaving the control's earlier bounds and value in place.
                    try
                    {
                        if (MyOption.Format != null)
                        {
                            valueNumeric.DecimalDigits = (int)MyOption.Format.Dimension.getDigitPrecisionForUnit(MyOption.Format.PreferedDimensionUnit, MyOption.Format.Step);
                            valueNumeric.MinIntegralDigits = MyOption.Format.MinIntegralDigits;
                        }
                        NumberFormatInfo nfi = new CultureInfo(Thread.CurrentThread.CurrentUICulture.IetfLanguageTag, false).NumberFormat;
                        nfi.NumberGroupSeparator = "";

                        // A writable option gets the real range, while a read-only one is locked
                        // to its current value with min equal to max.
                        if (MyOption.Setter)
                        {
                            valueNumeric.min = double.Parse(GetDisplayStringValue(minvalue), nfi);
                            valueNumeric.max = double.Parse(GetDisplayStringValue(maxvalue), nfi);
                        }
                        else
                        {
                            valueNumeric.ReadOnly = true;
                            valueNumeric.min = double.Parse(GetDisplayStringValue(currentValue), nfi);
                            valueNumeric.max = valueNumeric.min;
                        }
                        valueNumeric.value = double.Parse(GetDisplayStringValue(currentValue), nfi);
                    }
                    catch (Exception)
                    {
                    }

                    // Step is 1 without a Format, otherwise the step of the preferred unit.
                    valueNumeric.Step = (MyOption.Format == null) ? 1 : ((double)MyOption.Format.Dimension.getCurrentStepfromUnit(MyOption.Format.PreferedDimensionUnit));
                    valueControl = valueNumeric;
                }
                else
                {
                    // Write-only options show a combo holding the reset text and an empty entry;
                    // an option that is neither readable nor writable gets no new control.
                    if (MyOption.Setter)
                    {
                        valueCombo.Items.Clear();
                        valueCombo.Items.Add(m_TextResourceManager.GetString("Reset"));
                        valueCombo.Items.Add("");
                        // Both values are reset to 1, which the mapping treats as the empty entry,
                        // so choosing reset produces 0, differs from 1 and marks the value dirty.
                        LastKnownDeviceValue = 1;
                        CurrentDeviceIntValue_Control = 1;

                        valueCombo.SelectedItem = "";
                        valueControl = valueCombo;
                    }
                }
            }
            else if (MyOption.Format.TableInfo == Option.EnumTableInfo.deviceTable || MyOption.Format.TableInfo == Option.EnumTableInfo.deviceTableNoneEx)
            {
                // The list holds the formatted form of each allowed device value, in the table's
                // order.
                valueCombo.Items.Clear();
                foreach (int i in MyOption.Format.DeviceTable)
                {
                    string str = GetDisplayStringValue(i);
                    valueCombo.Items.Add(str);
                }

                // deviceTableNoneEx allows typing values not in the list, so the combo becomes
                // editable with numeric bounds; deviceTable allows only listed items.
                valueCombo.DropDownStyle = (MyOption.Format.TableInfo == Option.EnumTableInfo.deviceTableNoneEx) ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
                if (valueCombo.DropDownStyle == ComboBoxStyle.DropDown)
                {
                    valueCombo.ListMode = false;
                    NumberFormatInfo nfi = new CultureInfo(Thread.CurrentThread.CurrentUICulture.IetfLanguageTag, false).NumberFormat;
                    nfi.NumberGroupSeparator = "";
                    valueCombo.min = double.Parse(GetDisplayStringValue(minvalue), nfi);
                    valueCombo.max = double.Parse(GetDisplayStringValue(maxvalue), nfi);
                    valueCombo.value = double.Parse(GetDisplayStringValue(currentValue), nfi);
                }
                // Clearing first makes the next assignment a real selection change even if the
                // same text was selected before.
                valueCombo.SelectedItem = null;
                valueCombo.SelectedItem = GetDisplayStringValue(currentValue);
                // When the current value is not among the items, its text is written into the
                // combo instead.
                if (valueCombo.SelectedItem == null)
                {
                    string str = GetDisplayStringValue(currentValue);
                    valueCombo.Text = str;
                }
                valueControl = valueCombo;
            }
            else if (MyOption.Format.TableInfo == Option.EnumTableInfo.dictionary)
            {
                // Stretches the combo horizontally within its container, since dictionary entries
                // can be long texts.
                valueCombo.Anchor = AnchorStyles.Left | AnchorStyles.Right;

                // Lists every entry of the chosen language table; GetMappingDictionary throws when
                // the option has no tables.
                Dictionary<int, string> deviceTable = this.GetMappingDictionary();
                valueCombo.Items.Clear();
                foreach (string s in deviceTable.Values)
                {
                    valueCombo.Items.Add(s);
                }

                valueCombo.DropDownStyle = ComboBoxStyle.DropDownList;
                valueControl = valueCombo;
                valueCombo.SelectedItem = null;
                valueCombo.SelectedItem = GetDisplayStringValue(currentValue);
                // A device value with no dictionary entry is appended as its own item so the combo
                // can still show it.
                if (valueCombo.SelectedItem == null)
                {
                    String nextString = GetDisplayStringValue(currentValue);
                    valueCombo.Items.Add(nextString);
                    valueCombo.SelectedItem = nextString;
                }
            }
            else if (MyOption.Format.TableInfo == Option.EnumTableInfo.dictionaryMinMax)
            {
                valueCombo.Items.Clear();
                // Bounds here are raw device integers, not converted display numbers as in the
                // numeric branches.
                valueCombo.ListMode = false;
                valueCombo.min = (double)minvalue;
                valueCombo.max = (double)maxvalue;
                valueCombo.value = (double)currentValue;

                Dictionary<int, string> deviceTable = this.GetMappingDictionary();
                // Only entries whose key lies in [minvalue, maxvalue] are listed; for a switch
                // option with range 0..1 both "0 - Off" and "1 - On" appear.
                foreach (int i in deviceTable.Keys)
                {
                    if ((i >= minvalue) && (i <= maxvalue))
                    {
                        valueCombo.Items.Add(deviceTable[i]);
                    }
                }

                // Same select-or-append handling as the plain dictionary branch.
                valueCombo.DropDownStyle = ComboBoxStyle.DropDownList;
                valueControl = valueCombo;
                valueCombo.SelectedItem = null;
                valueCombo.SelectedItem = GetDisplayStringValue(currentValue);
                if (valueCombo.SelectedItem == null)
                {
                    String nextString = GetDisplayStringValue(currentValue);
                    valueCombo.Items.Add(nextString);
                    valueCombo.SelectedItem = nextString;
                }
            }
            else if (MyOption.Format.TableInfo == Option.EnumTableInfo.dictionaryFiltered)
            {
                // Lists dictionary entries whose device value is also in DeviceTable, preserving
                // the dictionary's order.
                valueCombo.Items.Clear();

                Dictionary<int, string> mappingDictionary = GetMappingDictionary();
                foreach (String value in mappingDictionary.Values)
                {
                    int deviceValueInt;
                    // Each text is mapped back through the reverse lookup, so a dictionary text
                    // that cannot be resolved to an integer aborts the whole refresh.
                    if (!getDeviceValueFromString(value, out deviceValueInt))
                    {
                        throw new Exception(m_TextResourceManager.GetString("GetValueFailed"));
                    }
                    if (MyOption.Format.DeviceTable.Contains(deviceValueInt))
                    {
                        valueCombo.Items.Add(value);
                    }
                }

                valueCombo.DropDownStyle = ComboBoxStyle.DropDownList;
                valueControl = valueCombo;
                String currentString = GetDisplayStringValue(currentValue);
                valueCombo.SelectedItem = null;

                // Selection is done by comparing texts with Equals rather than by assigning
                // SelectedItem directly.
                foreach (String s in valueCombo.Items)
                {
                    if (s.Equals(currentString))
                    {
                        valueCombo.SelectedItem = s;
                    }
                }
                if (valueCombo.SelectedItem == null)
                {
                    String nextString = GetDisplayStringValue(currentValue);
                    valueCombo.Items.Add(nextString);
                    valueCombo.SelectedItem = nextString;
                }
            }
            // valueCombo and valueNumeric are reused across refreshes, so handlers are attached
            // only once; a second subscription would run each handler twice per change.
            if (valueControl != null && firstCall)
            {
                firstCall = false;
                if (valueControl is MyOwnComboBox)
                {
                    MyOwnComboBox cb = (MyOwnComboBox)valueControl;
                    // A fixed list reports changes through selection only, while an editable combo
                    // also parses typed text when focus leaves.
                    if (cb.DropDownStyle == ComboBoxStyle.DropDownList)
                    {
                        cb.SelectedIndexChanged += new EventHandler(valueControl_SelectedIndexChanged);
                    }
                    else
                    {
                        cb.LeaveInputFocus += new EventHandler(c_LeaveInputFocus);
                        cb.SelectedIndexChanged += new EventHandler(valueControl_SelectedIndexChanged);
                    }
                }
                else
                {
                    // Any control reaching here is assumed to be the numeric up-down; its
                    // ValueChanged goes to valueControl_TextChanged.
                    MyOwnNumericUpAndDown ud = (MyOwnNumericUpAndDown)valueControl;
                    ud.LeaveInputFocus += new EventHandler(c_LeaveInputFocus);
                    ud.ValueChanged += new EventHandler(valueControl_TextChanged);
                }
            }
            // Admin options are editable only while the admin password is set.
            if (valueControl != null && Option.isAdmin)
            {
                SetValueControlEnabled(AdminPWSet);
                if (valueControl is MyOwnComboBox)
                {
                    ((MyOwnComboBox)valueControl).MyOwnEnabled = AdminPWSet;
                }
                if (valueControl is MyOwnNumericUpAndDown)
                {
                    ((MyOwnNumericUpAndDown)valueControl).MyOwnEnabled = AdminPWSet;
                }

            }
            // Runs after the admin step, so an option without a Setter stays disabled even with
            // the password set.
            if (valueControl != null && !Option.Setter)
            {
                SetValueControlEnabled(false);
                if (valueControl is MyOwnComboBox)
                {
                    ((MyOwnComboBox)valueControl).MyOwnEnabled = false;
                }
                if (valueControl is MyOwnNumericUpAndDown)
                {
                    ((MyOwnNumericUpAndDown)valueControl).MyOwnEnabled = false;
                    ((MyOwnNumericUpAndDown)valueControl).ReadOnly = true;
                }
            }

            if (Option != null && valueControl != null)
            {
                // Admin: Cornsilk when the password is set and the option is writable, grey
                // otherwise; user: white when writable, grey otherwise. The cast requires the
                // control to be a ValueControlBase.
                if (Option.isAdmin)
                {
                    ((ValueControlBase)valueControl).CorrectValueBackColor = (AdminPWSet ? (Option.Setter ? Color.Cornsilk : ColorDisabledControl) : ColorDisabledControl);
                }
                else
                {
                    ((ValueControlBase)valueControl).CorrectValueBackColor = (Option.Setter ? Color.White : ColorDisabledControl);
                }
            }
        }

        /// <summary>
        /// Parses typed text when the control loses focus; valid text updates the stored value and
        /// dirtiness, invalid text is replaced by the last stored value.
        /// </summary>
        private void c_LeaveInputFocus(Object send, EventArgs e)
        {
            int newDeviceValue;
            bool success = getDeviceValueFromString(valueControl.Text, out newDeviceValue);
            if (success)
            {
                CurrentDeviceIntValue_Control = newDeviceValue;
                // Dirtiness compares with the device's last value, so typing the device value back
                // clears it.
                if (newDeviceValue != LastKnownDeviceValue)
                {
                    MyValueIsDirty = true;
                }
                else
                {
                    MyValueIsDirty = false;
                }
                // The third argument is always true from this handler.
                if (ControlValueChanged != null)
                {
                    ControlValueChanged(this, MyValueIsDirty, true);
                }

                // Redraws the parsed integer so the text is normalised; with Divisor 10, typing
                // "2.54" is stored as 25 and shown again from 25.
                RefreshValueControl(getDeviceIntValueFromValueControl());
            }
            else
            {
                // Restores the previous valid value, undoing unparseable input.
                RefreshValueControl(CurrentDeviceIntValue_Control);
            }
        }

        /* get the mapping dictionary using the locale (if set) */
        private Dictionary<int, string> GetMappingDictionary()
        {
            // Falls back through the UI language, the "" key, "en" and then the first table;
            // unlike the lookups above, each step runs only if the previous one found nothing.
            Dictionary<int, string> deviceTable = null;
            if (MyOption.Dictionary.ContainsKey(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName))
            {
                deviceTable = MyOption.Dictionary[Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName];
            }
            if (deviceTable == null && MyOption.Dictionary.ContainsKey(""))
            {
                deviceTable = MyOption.Dictionary[""];
            }
            if (deviceTable == null && MyOption.Dictionary.ContainsKey("en"))
            {
                deviceTable = MyOption.Dictionary["en"];        // try english
            }
            if (deviceTable == null && MyOption.Dictionary.Count > 0)
            {
                Dictionary<String, Dictionary<int, String>>.ValueCollection valueColl = MyOption.Dictionary.Values;
                IEnumerator enumerator = valueColl.GetEnumerator();
                enumerator.MoveNext();
                deviceTable = (Dictionary<int, String>)enumerator.Current;
            }
            if (deviceTable == null)
            {
                // Reached only when the option's dictionary has no tables at all; the message
                // includes the option number.
                throw new Exception(m_TextResourceManager.GetString("OptionLanguageNotFound")+": " + MyOption.OptionNumber);
            }
            return deviceTable;
        }

        /// <summary>
        /// Created with the instance and reused by every RefreshValues call, so handlers and
        /// settings persist across refreshes.
        /// </summary>
        MyOwnNumericUpAndDown valueNumeric = new MyOwnNumericUpAndDown();
        MyOwnComboBox valueCombo = new MyOwnComboBox();
        private DisplayProperty(Option option, Uri htmlDescription, bool minmaxdefined, int minvalue, int maxvalue, int currentValue, string groupId, bool adminpwSet)
        {
            // Both controls are kept out of the tab order.
            valueCombo.TabStop = valueNumeric.TabStop = false;
            
            this.GroupId = groupId;
            // Must exist before the switch handling and RefreshValues, which both read localized
            // texts from it.
            this.m_TextResourceManager = new ResourceManager("WelreDor.TextResource", Assembly.GetExecutingAssembly());

            // A switch option is rewritten in place to a 0/1 dictionary table: this changes the
            // Option object the caller passed in, replacing its Dictionary.
            if (option.Format != null && option.Format.Dimension.DimensionType == Dimension.Dimensions.Switch)
            {
                option.Format.TableInfo = Option.EnumTableInfo.dictionaryMinMax;
                Dictionary<string, Dictionary<int, string>> importeByteValueTable = new Dictionary<string, Dictionary<int, string>>();
                Dictionary<int, string> deviceTable = new Dictionary<int, string>();
                deviceTable.Add(0, "0 - " + m_TextResourceManager.GetString("Off"));
                deviceTable.Add(1, "1 - " + m_TextResourceManager.GetString("On"));
                // The table is keyed by the current UI language, which the lookups try first.
                importeByteValueTable.Add(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, deviceTable);
                option.Dictionary = importeByteValueTable;
            }
            // The device value and the control value start equal, so a new property is not dirty.
            LastKnownDeviceValue = currentValue;
            CurrentDeviceIntValue_Control = currentValue;

            // Must be set before RefreshValues and the lookups, which all read MyOption.
            this.MyOption = option;
            this.MyValueIsDirty = false;
            if (htmlDescription == null)
            {
                // File names use JP and CN where the two-letter codes are JA and ZH.
                string ln = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToUpper();
                if (ln.Equals("JA"))
                {
                    ln = "JP";
                }
                else if (ln.Equals("ZH"))
                {
                    ln = "CN";
                }
                // Builds paths like html\Desc_Admin_op05_JP.htm under the application folder; the
                // option number is padded to two digits.
                string start = Application.StartupPath + "\\html\\Desc_" + (option.isAdmin ? "Admin" : "User") + "_op" + option.OptionNumber.ToString("00") + "_";
                string endString = ln + ".htm";
                String path = start + endString;
                if (System.IO.File.Exists(path))
                {
                    this.MyHtmlOptionDescription = new Uri(path);
                }
                else
                {
                    // Falls back to the English file, then the German one.
                    endString = "EN.htm";
                    path = start + endString;
                    if (System.IO.File.Exists(path))
                    {
                        this.MyHtmlOptionDescription = new Uri(path);
                    }
                    else
                    {
                        endString = "DE.htm";
                        path = start + endString;
                        if (System.IO.File.Exists(path))
                        {
                            this.MyHtmlOptionDescription = new Uri(path);
                        }
                        else 
                        {
                            // With no file found the option has no description.
                            this.MyHtmlOptionDescription = null;
                        }
                    }
                }
            }
            else
            {
                this.MyHtmlOptionDescription = htmlDescription;
            }

            // Stored before RefreshValues runs, although RefreshValues stores them again.
            this.MyMinValue = minvalue;
            this.MyMaxValue = maxvalue;

            RefreshValues(minvalue, maxvalue, currentValue, adminpwSet);
        }

        /// <summary>
        /// Guards the one-time handler wiring in RefreshValues.
        /// </summary>
        private bool firstCall = true;

        /// <summary>
        /// Handles list selection; it ignores events raised while UnitChanged redraws and events
        /// with nothing selected.
        /// </summary>
        void valueControl_SelectedIndexChanged(Object send, EventArgs e)
        {
            if (UnitChangedFlag) return;
            MyOwnComboBox combo = (MyOwnComboBox)valueControl;

            if (combo.SelectIndices.Length > 0)
            {
                int newDeviceValue;            
                // The return value is not checked, so whatever integer the parser leaves is
                // stored.
                getDeviceValueFromString(valueControl.Text, out newDeviceValue);
                CurrentDeviceIntValue_Control = newDeviceValue;
                if (newDeviceValue != LastKnownDeviceValue)
                {
                    MyValueIsDirty = true;
                }
                else
                {
                    MyValueIsDirty = false;
                }
                if (ControlValueChanged != null)
                {
                    ControlValueChanged(this, MyValueIsDirty, true);
                }
            }
        }

        /// <summary>
        /// Handles numeric changes; only text that parses updates the stored value and dirtiness,
        /// and other text is left for the focus-leave handler.
        /// </summary>
        void valueControl_TextChanged(Object send, EventArgs e)
        {
            if (UnitChangedFlag) return;

            int newDeviceValue;
            bool success = getDeviceValueFromString(valueControl.Text, out newDeviceValue);
            if (success)
            {
                CurrentDeviceIntValue_Control = newDeviceValue;
                if (newDeviceValue != LastKnownDeviceValue)
                {
                    MyValueIsDirty = true;
                }
                else
                {
                    MyValueIsDirty = false;
                }
                if (ControlValueChanged != null)
                {
                    ControlValueChanged(this, MyValueIsDirty, true);
                }
            }
        }

        /// <summary>
        /// Receives the property, whether its control value now differs from the device value, and
        /// a selection flag.
        /// </summary>
        public delegate void ValueModified(DisplayProperty property, bool dirty, bool propertySelected);
        public event ValueModified ControlValueChanged = null;

        /// <summary>
        /// Reapplies enabling and colours for a new password state without rebuilding the control.
        /// </summary>
        public void RefreshValueControlEnabled(bool AdminPWSet)
        {
            // A read-only option stays disabled whatever the password state.
            if (!(Option.Setter) && (valueControl != null))
            {
                this.SetValueControlEnabled(false);
            }
            else if (valueControl != null)
            {
                // Only the underlying control is switched on here; MyOwnEnabled below follows the
                // password flag for admin and user options alike.
                if (AdminPWSet && Option.Setter)
                {
                    this.SetValueControlEnabled(true);
                }

                if (valueControl is MyOwnComboBox)
                {
                    ((MyOwnComboBox)valueControl).MyOwnEnabled = AdminPWSet;
                }
                if (valueControl is MyOwnNumericUpAndDown)
                {
                    ((MyOwnNumericUpAndDown)valueControl).MyOwnEnabled = AdminPWSet;
                }

                valueControl.BackColor = Option.isAdmin ? (AdminPWSet ? Color.Cornsilk : ColorDisabledControl) : Color.White;
                // The final colour follows the same scheme as RefreshValues: Cornsilk for writable
                // admin options with the password set, white for writable user options, grey
                // otherwise.
                valueControl.BackColor = Option.isAdmin ? (AdminPWSet ? (Option.Setter ? Color.Cornsilk : ColorDisabledControl) : ColorDisabledControl) : (Option.Setter ? Color.White : ColorDisabledControl);
                ((ValueControlBase)valueControl).CorrectValueBackColor = Option.isAdmin ? (AdminPWSet ? (Option.Setter ? Color.Cornsilk : ColorDisabledControl) : ColorDisabledControl) : (Option.Setter ? Color.White : ColorDisabledControl);
                valueControl.ForeColor = SystemColors.ControlText;
            }

            // The unit control is coloured by option kind only; the cast requires it to be a
            // ValueControlBase.
            if (UnitControl != null)
            {
                UnitControl.BackColor = Option.isAdmin ? Color.Cornsilk : Color.White;
                ((ValueControlBase)UnitControl).CorrectValueBackColor = Option.isAdmin ? Color.Cornsilk : Color.White;
                UnitControl.ForeColor = SystemColors.ControlText;
            }
        }
        /// <summary>
        /// True only while UnitChanged is running RefreshValues, during which both change handlers
        /// return at once.
        /// </summary>
        private bool UnitChangedFlag = false;
        private Control MyUnitControl = null;
        /// <summary>
        /// Flag kept for callers; this class does not read it.
        /// </summary>
        public bool RegisteredValueControlclickedEvent = false;
        private System.Resources.ResourceManager m_TextResourceManager;

        /// <summary>
        /// Create a static factory method to provide option components
        /// </summary>
        /// <returns></returns>
        public static DisplayProperty MakeProperty(Option option, Uri htmlDescription, int minvalue, int maxvalue, int currentValue, string groupId, bool adminpwSet)
        {
            // Passes true for the range flag, so every property is built with the given min and
            // max.
            DisplayProperty property = new DisplayProperty(option, htmlDescription, true, minvalue, maxvalue, currentValue, groupId, adminpwSet);
            return (property);
        }

    }
}
