using System;
using System.Collections.Generic;

namespace WelreDor.PropertyControl
{
    /// <summary>
    /// One category of the option map: its ID and its names by language ("" for a name without
    /// lang).
    /// </summary>
    public class Category
    {
        private String MyId;
        private Dictionary<String, String> MyNames;

        public String Id { get { return MyId; } }
        public Dictionary<String, String> Names { get { return MyNames; } }

        public Category(String id, Dictionary<String, String> names)
        {
            MyId = id;
            MyNames = names;
        }
    }
}
