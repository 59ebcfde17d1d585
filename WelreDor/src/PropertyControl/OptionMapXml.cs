/*
 * Loads an option description XML into a category map and two option lists, one for the user level
 * and one for the admin level. It also keeps a second small XML file that holds each option's
 * preferred display unit. ReadXMLFile drives the load: it reads the header version and the
 * category list, turns every option element into an Option through ReadOptionNodeXML, then applies
 * preferred units from the settings file or creates that file empty. Observers are notified once
 * per option parsed. setPreferedUnit writes changes back to the settings file and does nothing
 * until ReadXMLFile has loaded or created it.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Globalization;
using GeneralSources.Observer.Complex;

namespace WelreDor.PropertyControl
{
  public class OptionMapXml  : GeneralSources.Observer.Complex.Subject
  {
    /// <summary>
    /// Message passed to observers each time ReadOptionNodeXML finishes an option.
    /// </summary>
    public const string UPDATECOUNTOPTIONS = "UPDATECOUNTOPTIONS ";

    //GlobaltHeader
    String MyVersion;
    /// <summary>
    /// Categories looked up by category ID, filled from ReadCategoryList.
    /// </summary>
    Dictionary<String, Category> MyCategories;
    List<Option> MyOptionsUser;
    List<Option> MyOptionsAdmin;
    /// <summary>
    /// In-memory copy of the preferred-unit settings file. It stays null until ReadXMLFile runs,
    /// which makes setPreferedUnit do nothing before then.
    /// </summary>
    XmlDocument UnitsXML;
    /// <summary>
    /// Path that setPreferedUnit saves the settings document back to.
    /// </summary>
    string PathUserDimensions = null;

    public String Version { get { return this.MyVersion; } }
    public Dictionary<String, Category> Categories { get { return this.MyCategories; } }
    public List<Option> OptionsUser { get { return this.MyOptionsUser; } }
    public List<Option> OptionsAdmin { get { return this.MyOptionsAdmin; } }

    /// <summary>
    /// Leaves all data null until ReadXMLFile is called.
    /// </summary>
    public OptionMapXml()
    {
    }

    /// <summary>
    /// Stores the given collections directly, without copying them.
    /// </summary>
    public OptionMapXml(String version, Dictionary<String, Category> categories, List<Option> optionsUser, List<Option> optionsAdmin)
    {
      this.MyVersion = version;
      this.MyOptionsUser = optionsUser;
      this.MyOptionsAdmin = optionsAdmin;
      this.MyCategories = categories;
    }

    /// <summary>
    /// Builds the category map from x:category children; a missing list gives an empty map. Each
    /// category needs an x:ID. Its x:name elements are keyed by their lang attribute, or by an
    /// empty string when that attribute is absent. A repeated language or ID makes Dictionary.Add
    /// throw.
    /// </summary>
    Dictionary<String, Category> ReadCategoryList(XmlNamespaceManager nsmgr, XmlNode NodeCategoryList)
    {
      Dictionary<String, Category> cats = new Dictionary<string, Category>();

      if (NodeCategoryList == null)
        return cats;

      XmlNodeList catnodes = NodeCategoryList.SelectNodes("x:category", nsmgr);
      if (catnodes == null)
        return cats;

      foreach (XmlNode catnode in catnodes)
      {
        Dictionary<String, String> names = new Dictionary<string, string>();   //Names of the categories, Category:name
        XmlNode id = catnode.SelectSingleNode("x:ID", nsmgr);
        if (id == null) throw new Exception("Category must have an id");
        string cid = id.InnerText;
        XmlNodeList namenodes = catnode.SelectNodes("x:name", nsmgr);
        if (namenodes != null)
        {
          foreach (XmlNode namenode in namenodes)
          {
            String language = null;
            XmlAttributeCollection atts = namenode.Attributes;
            foreach (XmlAttribute att in atts)
            {
              if (att.Name == "lang") language = att.Value;
            }

            if (language == null) language = "";
            names.Add(language, namenode.InnerText);
          }
        }

        Category c = new Category(cid, names);
        cats.Add(c.Id, c);
      }

      return cats;
    }

    /// <summary>
    /// Loads in this order: version, categories, options, then preferred units. The results are
    /// assigned to the fields only at the end, so if parsing throws, the previously loaded data
    /// stays in place.
    /// </summary>
    public void ReadXMLFile(String filePath, string pathUserDimensionSettings)
    {
      if (File.Exists(filePath) == false)
        throw new FileNotFoundException("XML file not found");

      XmlDocument doc = new XmlDocument();
      // A null resolver keeps the document from fetching external resources such as DTDs while it
      // loads.
      doc.XmlResolver = null;
      doc.Load(filePath);
      XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
      // All option-file queries use the prefix x bound to this namespace URI, so elements in the
      // file must carry that namespace to be found.
      nsmgr.AddNamespace("x", "www.h-p-cosmos.de/MCU4Options");

      PathUserDimensions = pathUserDimensionSettings;

      //Read Version in Header
      XmlNode VersionNode = doc.SelectSingleNode("/*/x:header/x:version", nsmgr);
      String Version = null;
      if (VersionNode != null)
        Version = VersionNode.InnerText;

      //Read the CategoryList
      XmlNode catnodelist = doc.SelectSingleNode("/*/x:categoryList", nsmgr);
      Dictionary<String, Category> cats = ReadCategoryList(nsmgr, catnodelist);

      //Read OptionList
      XmlNodeList optNodeLists = doc.SelectNodes("/*/x:optionList", nsmgr);
      // Only the count is checked, so two lists of the same level are both accepted and merged
      // into one collection.
      if (optNodeLists.Count > 2)
        throw new Exception("Not more than 2 optionlists (user, admin) are allowed");

      List<Option> useroptions = new List<Option>();
      List<Option> adminoptions = new List<Option>();

      foreach (XmlNode optNodeList in optNodeLists)
      {
        // The level attribute decides the target list. A missing attribute, or any value other
        // than admin with case ignored, means user.
        bool isAdmin = false;
        XmlAttributeCollection att = optNodeList.Attributes;
        foreach (XmlAttribute attribute in att)
          if (attribute.Name == "level")
            isAdmin = attribute.Value.ToLower().Equals("admin");

        XmlNodeList optNodes = optNodeList.SelectNodes("x:option", nsmgr);
        foreach (XmlNode optionNode in optNodes)
        {
          if (isAdmin)
          {
            Option option = this.ReadOptionNodeXML(nsmgr, optionNode, isAdmin);
            adminoptions.Add(option);
          }
          else
          {
            Option option = this.ReadOptionNodeXML(nsmgr, optionNode, isAdmin);
            useroptions.Add(option);
          }
        }
      }

      // Preferred units come from a separate file. Its Admin and User sections hold one element
      // per option, named op followed by the option number, each with a PreferedUnit child.
      if (File.Exists(pathUserDimensionSettings))
      {
        Dictionary<int, String> PreferedAdminUnits = new Dictionary<int, String>();
        Dictionary<int, String> PreferedUserUnits = new Dictionary<int, String>();
        UnitsXML = new XmlDocument();
        UnitsXML.XmlResolver = null;
        UnitsXML.Load(pathUserDimensionSettings);
        XmlNode UnitadminNode = UnitsXML.SelectSingleNode("/*/Options/Admin", nsmgr);

        if (UnitadminNode != null)
        foreach (XmlNode optnode in UnitadminNode.ChildNodes)
        {
          // Strips the two-letter op prefix, so op12 maps to option 12. A repeated number makes
          // Add throw.
          int number = int.Parse(optnode.Name.Substring(2));
          XmlNode preferedNode = optnode.SelectSingleNode("PreferedUnit", nsmgr);
          String unit = preferedNode.InnerText;
          PreferedAdminUnits.Add(number, unit);
        }

        XmlNode UnituserNode = UnitsXML.SelectSingleNode("/*/Options/User", nsmgr);

        if (UnituserNode != null)
        foreach (XmlNode optnode in UnituserNode.ChildNodes)
        {
          int number = int.Parse(optnode.Name.Substring(2));
          XmlNode preferedNode = optnode.SelectSingleNode("PreferedUnit", nsmgr);
          String unit = preferedNode.InnerText;
          PreferedUserUnits.Add(number, unit);
        }

        // A stored unit is applied only if the option has a dimension that lists that unit, so
        // unknown units are ignored without error.
        foreach (Option item in adminoptions)
          if (PreferedAdminUnits.ContainsKey(item.OptionNumber))
            if (item.Format != null)
              if (item.Format.Dimension != null)
                if (item.Format.Dimension.Units.ContainsKey(PreferedAdminUnits[item.OptionNumber]))
                  item.Format.PreferedDimensionUnit = PreferedAdminUnits[item.OptionNumber];
        foreach (Option item in useroptions)
          if (PreferedUserUnits.ContainsKey(item.OptionNumber))
            if (item.Format != null)
              if (item.Format.Dimension != null)
                if (item.Format.Dimension.Units.ContainsKey(PreferedUserUnits[item.OptionNumber]))
                  item.Format.PreferedDimensionUnit = PreferedUserUnits[item.OptionNumber];
      }
      else
      {
        // Without a settings file, an empty skeleton is written and loaded, so setPreferedUnit has
        // a document to add entries to.
        CreateUnitsXML(pathUserDimensionSettings);
        UnitsXML = new XmlDocument();
        UnitsXML.Load(pathUserDimensionSettings);
      }

      this.MyVersion = Version;
      this.MyOptionsUser = useroptions;
      this.MyOptionsAdmin = adminoptions;
      this.MyCategories = cats;
    }

    /// <summary>
    /// Writes the skeleton only when no file exists at path; an existing file is left untouched.
    /// </summary>
    public void CreateUnitsXML(string path)
    {
      if (File.Exists(path) == false)
      {
        XmlWriter writer = XmlWriter.Create(path);
        // build file with
        // <root>
        //    <Options>
        //          <Admin>
        //          </Admin>
        //          <User>
        //          </User>
        //    </Options>
        // </root> so that '/*/Options/Admin' can be found
        writer.WriteStartDocument();
        writer.WriteStartElement("root");
        writer.WriteStartElement("Options");
        writer.WriteStartElement("Admin");
        writer.WriteEndElement();
        writer.WriteStartElement("User");
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteEndDocument();
        writer.Close();
      }
    }

    /// <summary>
    /// Stores the current PreferedDimensionUnit of o under Admin or User, depending on o.isAdmin,
    /// then saves the whole settings document to the path given to ReadXMLFile.
    /// </summary>
    public void setPreferedUnit(Option o)
    {
      // if there is no unit xml file, nothing to do
      if (UnitsXML == null) return;

      if (o.Format == null) return;

      XmlNode node = UnitsXML.SelectSingleNode("/*/Options/" + (o.isAdmin ? "Admin" : "User"));
      // Entries are named op plus the option number, matching what ReadXMLFile parses.
      XmlNode option = node.SelectSingleNode("op" + o.OptionNumber.ToString());
      if (option == null)
      {
        XmlNode optnode = UnitsXML.CreateNode(XmlNodeType.Element, "op" + o.OptionNumber.ToString(), null);
        XmlNode prefnode = UnitsXML.CreateNode(XmlNodeType.Element, "PreferedUnit", null);
        prefnode.InnerText = o.Format.PreferedDimensionUnit;
        // On a fresh element FirstChild is null, and InsertAfter with a null reference node
        // inserts at the beginning, so this simply adds the child. The same holds for the section
        // when it is empty.
        optnode.InsertAfter(prefnode, optnode.FirstChild);
        node.InsertAfter(optnode, node.FirstChild);

      }
      else
      {
        XmlNode prefnode = option.SelectSingleNode("PreferedUnit");
        prefnode.InnerText = o.Format.PreferedDimensionUnit;
      }
      UnitsXML.Save(PathUserDimensions);
    }

    /// <summary>
    /// Turns one x:option element into an Option. x:number and x:categoryID are required, and
    /// malformed numeric text in any field propagates as a parse exception. Observers are notified
    /// after each option is built.
    /// </summary>
    Option ReadOptionNodeXML(XmlNamespaceManager nsmgr, XmlNode node, bool isAdmin)
    {
      //OptionNumber
      String optionnr = node.SelectSingleNode("x:number", nsmgr).InnerText;

      //VersionInfo
      XmlNode fromnode = node.SelectSingleNode("x:versionInfo/x:from", nsmgr);
      XmlNode tonode = node.SelectSingleNode("x:versionInfo/x:to", nsmgr);

      VersionInfo VersionInfo = null;
      // -1 marks a missing version bound.
      Int64 from = -1, to = -1;
      if (fromnode != null) from = Int64.Parse(fromnode.InnerText);
      if (tonode != null) to = Int64.Parse(tonode.InnerText);
      VersionInfo = new VersionInfo(from, to);

      //SideEffects
      List<int> SideEffectsUser = new List<int>();
      List<int> SideEffectsAdmin = new List<int>();
      XmlNode SideEffectNode = node.SelectSingleNode("x:sideeffects", nsmgr);

      if (SideEffectNode != null)
      {
        XmlNodeList seffelementList = SideEffectNode.SelectNodes("x:optionNumber", nsmgr);

        foreach (XmlNode seffelement in seffelementList)
        {
          XmlAttributeCollection atts = seffelement.Attributes;
          String level = null;
          foreach (XmlAttribute att in atts)
            if (att.Name == "level") level = att.Value;

          // A side effect without a level counts as user. Any level other than user, with case
          // ignored, is treated as admin.
          if (level == null) level = "User";

          if (level.ToLower().Equals("user"))
            SideEffectsUser.Add(Int32.Parse(seffelement.InnerText));
          else //Admin
            SideEffectsAdmin.Add(Int32.Parse(seffelement.InnerText));
        }
      }
      //Title
      Dictionary<String, String> Titles = new Dictionary<string, string>(); //Titles of the options, Title <- Language
      XmlNodeList titlenodes = node.SelectNodes("x:title", nsmgr);

      if (titlenodes != null)
      {
        foreach (XmlNode title in titlenodes)
        {
          String language = null;
          XmlAttributeCollection atts = title.Attributes;
          foreach (XmlAttribute att in atts)
          {
            if (att.Name == "lang") language = att.Value;
          }

          if (language == null) language = "";
          // Titles are keyed by lang, or by an empty string when it is absent. Two titles with the
          // same language make Add throw.
          Titles.Add(language, title.InnerText);
        }
      }

      //Format
      XmlNode formatNode = node.SelectSingleNode("x:format", nsmgr);
      Format Format = null;

      if (formatNode != null)
      {
        XmlNode factornode = formatNode.SelectSingleNode("x:factor", nsmgr);
        // Factor and divisor default to 1 when their elements are absent, and so does the minimum
        // number of integral digits.
        string factorstring = "1";
        if (factornode != null) factorstring = factornode.InnerText;
        XmlNode divisornode = formatNode.SelectSingleNode("x:divisor", nsmgr);
        string divisorstring = "1";
        if (divisornode != null) divisorstring = divisornode.InnerText;
        XmlNode mindigitsnode = formatNode.SelectSingleNode("x:minIntegralDigits", nsmgr);
        int minintegraldigits = 1;
        if (mindigitsnode != null) minintegraldigits = Int32.Parse(mindigitsnode.InnerText);
        XmlNode DimensionNode = formatNode.SelectSingleNode("x:dimension", nsmgr);
        String dimensionString = null;
        if (DimensionNode != null) dimensionString = DimensionNode.InnerText;
        XmlNode stepNode = formatNode.SelectSingleNode("x:step", nsmgr);
        String stepString = null;
        if (stepNode != null) stepString = stepNode.InnerText;
        XmlNode tableInfoNode = formatNode.SelectSingleNode("x:tableInfo", nsmgr);
        Option.EnumTableInfo tableInfo;
        String tableInfoString = null;
        if (tableInfoNode != null) tableInfoString = tableInfoNode.InnerText;
        // The tableInfo text must be an exact Option.EnumTableInfo name; when it is absent, notSet
        // is used.
        tableInfo = (tableInfoString != null) ? (Option.EnumTableInfo)Enum.Parse(typeof(Option.EnumTableInfo), tableInfoString) : Option.EnumTableInfo.notSet;

        // The step is parsed with the invariant culture, so a decimal point is read the same under
        // any system locale. Factor and divisor are parsed as integers.
        if (stepString == null) // no step value is given
          Format = new Format(Int64.Parse(factorstring), Int64.Parse(divisorstring), dimensionString, tableInfo, minintegraldigits);
        else
          Format = new Format(Int64.Parse(factorstring), Int64.Parse(divisorstring), dimensionString, tableInfo, float.Parse(stepString, CultureInfo.InvariantCulture), minintegraldigits);
      }

      // dictionaries
      Dictionary<String, Dictionary<int, string>> dictionaries = new Dictionary<string, Dictionary<int, string>>();
      // dictionary only in options, with formattype table
      XmlNode dictNode = node.SelectSingleNode("x:dictionary", nsmgr);
      if (dictNode != null)
      { //DictionaryNode
        // Entries are grouped into one dictionary per language, keyed by the index attribute. A
        // missing index makes Int32.Parse throw, and a repeated index within one language makes
        // Add throw.
        XmlNodeList entryNodes = dictNode.SelectNodes("x:entry", nsmgr);
        foreach (XmlNode entryNode in entryNodes)
        {
          String language = null;
          String index = null;
          // get attributes
          XmlAttributeCollection atts = entryNode.Attributes;
          foreach (XmlAttribute att in atts)
          {
            if (att.Name == "lang") language = att.Value;
            else if (att.Name == "index") index = att.Value;
          }
          if (language == null) language = "";
          // handle corresponding dictionaries regarding to the language
          Dictionary<int, string> dict;
          if (dictionaries.ContainsKey(language))
          {
            dict = dictionaries[language];
          }
          else
          {
            dict = new Dictionary<int, string>();
            dictionaries.Add(language, dict);
          }
          dict.Add(Int32.Parse(index), entryNode.InnerText);
        }
      }

      XmlNode categoryNode = node.SelectSingleNode("x:categoryID", nsmgr);
      String category = categoryNode.InnerText;

      bool isGet = false;
      bool isSet = false;
      bool needConfirmation = false;
      // Priority defaults to 10 unless the set element carries a priority attribute.
      int opPriority = 10;

      XmlNode getNode = node.SelectSingleNode("x:get", nsmgr);
      if (getNode != null)
      {
        // Only the text yes, with case ignored, enables reading; any other text leaves it off.
        isGet = getNode.InnerText.ToLower().Equals("yes");
      }
      XmlNode setNode = node.SelectSingleNode("x:set", nsmgr);
      if (setNode != null)
      {
        if (setNode.Attributes != null)
        {
          foreach (XmlAttribute att in setNode.Attributes)
          {
            // The mere presence of the confirm attribute requires confirmation, whatever its
            // value.
            if (att.Name.Equals("confirm"))
            {
              needConfirmation = true;
            }
            else if (att.Name.Equals("priority"))
            {
              opPriority = Int32.Parse(att.Value);
            }
          }
        }
        isSet = setNode.InnerText.ToLower().Equals("yes");
      }

      // The option number text is parsed as an Int32 here, so non-numeric text throws at this
      // point.
      Option option = new Option(Int32.Parse(optionnr), Titles, Format, VersionInfo, category, isGet, isSet, needConfirmation, opPriority, dictionaries, SideEffectsUser, SideEffectsAdmin, isAdmin);

      //Benachrichtung auslösen
      base.UpdateObservers(OptionMapXml.UPDATECOUNTOPTIONS);

      return option;
    }
  }
}
