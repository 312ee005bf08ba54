namespace Autodesk.Electrical.Mechatronics.Resources {


    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class StringResource {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal StringResource() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Autodesk.Electrical.Mechatronics.Resources.StringResource", typeof(StringResource).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string InvalidComponentSelection {
            get {
                return ResourceManager.GetString("InvalidComponentSelection", resourceCulture);
            }
        }

        internal static string Linked {
            get {
                return ResourceManager.GetString("Linked", resourceCulture);
            }
        }

        internal static string PromptFolderSelect {
            get {
                return ResourceManager.GetString("PromptFolderSelect", resourceCulture);
            }
        }

        internal static string SelectMtFileCaption {
            get {
                return ResourceManager.GetString("SelectMtFileCaption", resourceCulture);
            }
        }
    }
}
