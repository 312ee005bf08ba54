namespace Autodesk.Electrical.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Autodesk.Electrical.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CB.
        /// </summary>
        public static string IDS_CB {
            get {
                return ResourceManager.GetString("IDS_CB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Copy.
        /// </summary>
        public static string IDS_COPY {
            get {
                return ResourceManager.GetString("IDS_COPY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Copy of.
        /// </summary>
        public static string IDS_COPYOF {
            get {
                return ResourceManager.GetString("IDS_COPYOF", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Copy to....
        /// </summary>
        public static string IDS_COPYTABLE {
            get {
                return ResourceManager.GetString("IDS_COPYTABLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default Tables.
        /// </summary>
        public static string IDS_DEFAULTTABLE {
            get {
                return ResourceManager.GetString("IDS_DEFAULTTABLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete Column.
        /// </summary>
        public static string IDS_DELETECOLUMN {
            get {
                return ResourceManager.GetString("IDS_DELETECOLUMN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete.
        /// </summary>
        public static string IDS_DELETETABLE {
            get {
                return ResourceManager.GetString("IDS_DELETETABLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DESCRIPTION.
        /// </summary>
        public static string IDS_DESCRIPTION {
            get {
                return ResourceManager.GetString("IDS_DESCRIPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DS.
        /// </summary>
        public static string IDS_DS {
            get {
                return ResourceManager.GetString("IDS_DS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FU.
        /// </summary>
        public static string IDS_FU {
            get {
                return ResourceManager.GetString("IDS_FU", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insert Column.
        /// </summary>
        public static string IDS_INSERTCOLUMN {
            get {
                return ResourceManager.GetString("IDS_INSERTCOLUMN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LS.
        /// </summary>
        public static string IDS_LS {
            get {
                return ResourceManager.GetString("IDS_LS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LT.
        /// </summary>
        public static string IDS_LT {
            get {
                return ResourceManager.GetString("IDS_LT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MO.
        /// </summary>
        public static string IDS_MO {
            get {
                return ResourceManager.GetString("IDS_MO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MS.
        /// </summary>
        public static string IDS_MS {
            get {
                return ResourceManager.GetString("IDS_MS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OL.
        /// </summary>
        public static string IDS_OL {
            get {
                return ResourceManager.GetString("IDS_OL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open....
        /// </summary>
        public static string IDS_OPENTABLE {
            get {
                return ResourceManager.GetString("IDS_OPENTABLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PB.
        /// </summary>
        public static string IDS_PB {
            get {
                return ResourceManager.GetString("IDS_PB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save.
        /// </summary>
        public static string IDS_SAVETABLE {
            get {
                return ResourceManager.GetString("IDS_SAVETABLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to System Tables.
        /// </summary>
        public static string IDS_TABLE {
            get {
                return ResourceManager.GetString("IDS_TABLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to TRMS.
        /// </summary>
        public static string IDS_TRMS {
            get {
                return ResourceManager.GetString("IDS_TRMS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to XF.
        /// </summary>
        public static string IDS_XF {
            get {
                return ResourceManager.GetString("IDS_XF", resourceCulture);
            }
        }
    }
}
