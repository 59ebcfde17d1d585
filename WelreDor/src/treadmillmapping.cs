/*
 * Loads model-mapping entries from an XML file into a dictionary keyed by each map element's key
 * attribute, and looks them up by key. Each entry holds four per-language text dictionaries for
 * model name, number, description and URL. A lookup of an unknown key returns a shared placeholder
 * entry keyed "NULLMAPPING" with empty dictionaries. Loading adds to entries from earlier loads
 * rather than replacing them.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace WelreDor
{
    public class Treadmillmapping
    {
        Dictionary<string, Mapping> MyMappings = new Dictionary<string, Mapping>();
        /// <summary>
        /// Static and shared by every instance; because Mapping is a struct holding dictionary
        /// references, each returned copy still points at these same dictionaries.
        /// </summary>
        internal static Mapping MyNullMapping = new Mapping("NULLMAPPING", new Dictionary<string,string>(), new Dictionary<string,string>(), new Dictionary<string,string>(),new Dictionary<string,string>());

        public struct Mapping
        {
            public string key;
            public Dictionary<string, string> dModelname;
            public Dictionary<string, string> dModelnumber;
            public Dictionary<string, string> dModelDescription;
            public Dictionary<string, string> dModelURL;

            public Mapping(string key, Dictionary<string, string> modelname, Dictionary<string, string> modelnumber, Dictionary<string, string> modelDescription, Dictionary<string, string> modelURL)
            {
                this.key = key;
                this.dModelname = modelname;
                this.dModelnumber = modelnumber;
                this.dModelDescription = modelDescription;
                this.dModelURL = modelURL;
            }
        }
        public Mapping NullMapping { get { return MyNullMapping; } }
        /// <summary>
        /// Callers can tell a miss by comparing the returned key with "NULLMAPPING".
        /// </summary>
        public Mapping getMapping(string key)
        {
            if (MyMappings.ContainsKey(key))
            {
                return MyMappings[key];
            }
            return NullMapping;
        }
        public bool LoadMapping(string fileName)
        {
            try
            {
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                doc.Load(fileName);
            // Selects map elements that are direct children of the root element, whatever the root
            // is named.
            XmlNodeList mapnodes = doc.SelectNodes("/*/map");
            foreach (XmlNode mapnode in mapnodes)
            {
                // A map without a key attribute throws a NullReferenceException here, which the
                // catch turns into a false result.
                string key = mapnode.Attributes["key"].Value;
                Dictionary<string, string> dModelname = new Dictionary<string, string>();
                Dictionary<string, string> dModelnumber = new Dictionary<string, string>();
                Dictionary<string, string> dModelDescription = new Dictionary<string, string>();
                Dictionary<string, string> dModelURL = new Dictionary<string, string>();
                XmlNodeList nodes = mapnode.SelectNodes("./modelName");
                foreach (XmlNode node in nodes)
                {
                    string lang = null;
                    foreach (System.Xml.XmlAttribute Attr in node.Attributes)
                    {
                        if (Attr.Name == "lang") { lang = Attr.Value; }
                    }

                    // An element without a lang attribute is stored under the empty string; for
                    // example modelName lang="de" with text X plus a modelName without lang with
                    // text Y gives {"de": "X", "": "Y"}.
                    if (lang == null) { lang = ""; }
                    // A second element with the same lang makes Add throw an ArgumentException,
                    // which ends the load.
                    dModelname.Add(lang,node.InnerText);
                }
                nodes = mapnode.SelectNodes("./modelNumber");
                foreach (XmlNode node in nodes)
                {
                    string lang = null;
                    foreach (System.Xml.XmlAttribute Attr in node.Attributes)
                    {
                        if (Attr.Name == "lang") { lang = Attr.Value; }
                    }

                    if (lang == null) { lang = ""; }
                    dModelnumber.Add(lang, node.InnerText);
                }
                nodes = mapnode.SelectNodes("./modelDescription");
                foreach (XmlNode node in nodes)
                {
                    string lang = null;
                    foreach (System.Xml.XmlAttribute Attr in node.Attributes)
                    {
                        if (Attr.Name == "lang") { lang = Attr.Value; }
                    }

                    if (lang == null) { lang = ""; }
                    dModelDescription.Add(lang, node.InnerText);
                }
                nodes = mapnode.SelectNodes("./modelURL");
                foreach (XmlNode node in nodes)
                {
                    string lang = null;
                    foreach (System.Xml.XmlAttribute Attr in node.Attributes)
                    {
                        if (Attr.Name == "lang") { lang = Attr.Value; }
                    }

                    if (lang == null) { lang = ""; }
                    dModelURL.Add(lang, node.InnerText);
                }
                // A key already present, including one from an earlier call, throws here; loading
                // the same file twice therefore returns false.
                MyMappings.Add(key, new Mapping(key, dModelname, dModelnumber, dModelDescription, dModelURL));
            }
            return true;
            }
            catch (Exception)
            {
                 // Any failure returns false, but maps added before the failing one remain in the
                 // dictionary.
                 return false;
            }

        }
    }
}
