using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Globalization;
using System.Resources;

namespace ObnoLin.Properties {
    [GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [DebuggerNonUserCodeAttribute()]
    [CompilerGeneratedAttribute()]
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ObnoLin.Properties.Resources", typeof(Resources).Assembly);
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

        /// <summary>
        ///   Looks up a localized string similar to Farbe ändern....
        /// </summary>
        internal static string GbPalette_Loaded_Change_color__ {
            get {
                return ResourceManager.GetString("GbPalette_Loaded_Change_color__", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Typ ändern.
        /// </summary>
        internal static string GbPalette_Loaded_Change_Typ {
            get {
                return ResourceManager.GetString("GbPalette_Loaded_Change_Typ", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Neuen Ordner erstellen.
        /// </summary>
        internal static string GbPalette_Loaded_Create_new_folder {
            get {
                return ResourceManager.GetString("GbPalette_Loaded_Create_new_folder", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Löschen.
        /// </summary>
        internal static string GbPalette_Loaded_Delete {
            get {
                return ResourceManager.GetString("GbPalette_Loaded_Delete", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ordner löschen.
        /// </summary>
        internal static string GbPalette_Loaded_Delete_Folder {
            get {
                return ResourceManager.GetString("GbPalette_Loaded_Delete_Folder", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Innere Koordinaten löschen.
        /// </summary>
        internal static string GbPalette_Loaded_Delete_inner_coordinates {
            get {
                return ResourceManager.GetString("GbPalette_Loaded_Delete_inner_coordinates", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Contour einfügen.
        /// </summary>
        internal static string GbPalette_Loaded_Insert_contour_content {
            get {
                return ResourceManager.GetString("GbPalette_Loaded_Insert_contour_content", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Neue Contour.
        /// </summary>
        internal static string GbPalette_Loaded_Neu__n_contour {
            get {
                return ResourceManager.GetString("GbPalette_Loaded_Neu__n_contour", resourceCulture);
            }
        }
    }
}
