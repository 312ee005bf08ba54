namespace Autodesk.Electrical.XamlDialogs.Resources {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class StringResource {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal StringResource() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Autodesk.Electrical.XamlDialogs.Resources.StringResource", typeof(StringResource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string Placeholder {
            get {
                return ResourceManager.GetString("Placeholder", resourceCulture);
            }
        }

        internal static string None {
            get {
                return ResourceManager.GetString("None", resourceCulture);
            }
        }
        
        internal static string WireNumberOnly {
            get {
                return ResourceManager.GetString("WireNumberOnly", resourceCulture);
            }
        }
        
        internal static string WireNumberWireLayer {
            get {
                return ResourceManager.GetString("WireNumberWireLayer", resourceCulture);
            }
        }
        
        internal static string WireNumberTag {
            get {
                return ResourceManager.GetString("WireNumberTag", resourceCulture);
            }
        }
        
        internal static string WireNumberTag_Terminal {
            get {
                return ResourceManager.GetString("WireNumberTag_Terminal", resourceCulture);
            }
        }
        
        internal static string WireNumberTag_TerminalWireLayer {
            get {
                return ResourceManager.GetString("WireNumberTag_TerminalWireLayer", resourceCulture);
            }
        }
        
        internal static string WireNumberCombineTag {
            get {
                return ResourceManager.GetString("WireNumberCombineTag", resourceCulture);
            }
        }
        
        internal static string WireNumberCombineTag_Terminal {
            get {
                return ResourceManager.GetString("WireNumberCombineTag_Terminal", resourceCulture);
            }
        }
        
        internal static string WireNumberCombineTag_TerminalWireLayer {
            get {
                return ResourceManager.GetString("WireNumberCombineTag_TerminalWireLayer", resourceCulture);
            }
        }
        
        internal static string CableWireOnly {
            get {
                return ResourceManager.GetString("CableWireOnly", resourceCulture);
            }
        }
        
        internal static string CableWireWireLayer {
            get {
                return ResourceManager.GetString("CableWireWireLayer", resourceCulture);
            }
        }
        
        internal static string CableWireTag {
            get {
                return ResourceManager.GetString("CableWireTag", resourceCulture);
            }
        }
        
        internal static string CableWireTag_Terminal {
            get {
                return ResourceManager.GetString("CableWireTag_Terminal", resourceCulture);
            }
        }
        
        internal static string CableWireTag_TerminalWireLayer {
            get {
                return ResourceManager.GetString("CableWireTag_TerminalWireLayer", resourceCulture);
            }
        }
        
        internal static string CableWireCombineTag {
            get {
                return ResourceManager.GetString("CableWireCombineTag", resourceCulture);
            }
        }
        
        internal static string CableWireCombineTag_Terminal {
            get {
                return ResourceManager.GetString("CableWireCombineTag_Terminal", resourceCulture);
            }
        }
        
        internal static string CableWireCombineTag_TerminalWireLayer {
            get {
                return ResourceManager.GetString("CableWireCombineTag_TerminalWireLayer", resourceCulture);
            }
        }
        
        internal static string Customized {
            get {
                return ResourceManager.GetString("Customized", resourceCulture);
            }
        }
    }
}
