namespace PhotometryExport.Resources {
    /// <summary>A strongly-typed resource class, for looking up localized strings, etc.</summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resource() {
        }
        
        /// <summary>Returns the cached ResourceManager instance used by this class.</summary>
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("PhotometryExport.Resources.Resource", typeof(Resource).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>Overrides the current thread's CurrentUICulture for lookups by this class.</summary>
        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }
        
        /// <summary>Looks up a localized string similar to Export format.</summary>
        public static string exportFormat => ResourceManager.GetString("exportFormat", resourceCulture);
        
        /// <summary>Looks up a localized string similar to Choose target folder and format.</summary>
        public static string chooseTargetFolderAndFormat => ResourceManager.GetString("chooseTargetFolderAndFormat", resourceCulture);
        
        /// <summary>Looks up a localized string similar to OK.</summary>
        public static string ok => ResourceManager.GetString("ok", resourceCulture);
        
        /// <summary>Looks up a localized string similar to Cancel.</summary>
        public static string cancel => ResourceManager.GetString("cancel", resourceCulture);
        
        /// <summary>Looks up a localized string similar to LDC rotation around G0:.</summary>
        public static string LdcRotationAroundG0 => ResourceManager.GetString("LdcRotationAroundG0", resourceCulture);
    }
}
