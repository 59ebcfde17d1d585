namespace pelroRix {
    /// <summary>
    ///   A strongly-typed resource class for the pictures of Resource1.resx.
    /// </summary>
    internal class Resource1 {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("pelroRix.Resource1", typeof(Resource1).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static System.Drawing.Bitmap QuickStop {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("QuickStop")));
            }
        }
        
        internal static System.Drawing.Bitmap QuickStop_Disabled {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("QuickStop_Disabled")));
            }
        }
    }
}
