namespace View {
    using System;


    /// <summary>
    /// Strongly typed access to the texts in Strings.resx.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Strings {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Strings() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("View.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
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

        public static string ContextMenuItems013 {
            get {
                return ResourceManager.GetString("ContextMenuItems013", resourceCulture);
            }
        }

        public static string GALDALORControlLibSetupControl001 {
            get {
                return ResourceManager.GetString("GALDALORControlLibSetupControl001", resourceCulture);
            }
        }

        public static string GALDALORControlLibSetupControl002 {
            get {
                return ResourceManager.GetString("GALDALORControlLibSetupControl002", resourceCulture);
            }
        }

        public static string GALDALORControlLibSetupControl004 {
            get {
                return ResourceManager.GetString("GALDALORControlLibSetupControl004", resourceCulture);
            }
        }
    }
}
