using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Globalization;
using System.Resources;

namespace ObnoLin {
    [GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [DebuggerNonUserCodeAttribute()]
    [CompilerGeneratedAttribute()]
    internal class Resource1 {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource1() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ObnoLin.Resource1", typeof(Resource1).Assembly);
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
        ///   Looks up a localized string similar to Die Übernahme der Contouren ist abgeschlossen..
        /// </summary>
        internal static string ContourUpdateMessageCompleteContent {
            get {
                return ResourceManager.GetString("ContourUpdateMessageCompleteContent", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Die Contouren der alten Datenbank werden übernommen..
        /// </summary>
        internal static string ContourUpdateMessageContent {
            get {
                return ResourceManager.GetString("ContourUpdateMessageContent", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Automatisch vorhandene Verbindung löschen?.
        /// </summary>
        internal static string GbPalette_BtnConnect_Click_Automatisch_vorhandene_Verbindung_l_schen_ {
            get {
                return ResourceManager.GetString("GbPalette_BtnConnect_Click_Automatisch_vorhandene_Verbindung_l_schen_", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bitte versuchen Sie es später noch einmal..
        /// </summary>
        internal static string GbPalette_BtnConnect_Click_Bitte_versuchen_Sie_es_sp_ter_noch_einmal_ {
            get {
                return ResourceManager.GetString("GbPalette_BtnConnect_Click_Bitte_versuchen_Sie_es_sp_ter_noch_einmal_", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Contour besitzt zu viele Punkte..
        /// </summary>
        internal static string GbPalette_BtnConnect_Click_Contour_besitzt_zu_viele_Punkte_ {
            get {
                return ResourceManager.GetString("GbPalette_BtnConnect_Click_Contour_besitzt_zu_viele_Punkte_", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Contour hat noch keine Polyline zugewiesen.
        /// </summary>
        internal static string GbPalette_BtnConnect_Click_Contour_hat_noch_keine_Polyline_zugewiesen {
            get {
                return ResourceManager.GetString("GbPalette_BtnConnect_Click_Contour_hat_noch_keine_Polyline_zugewiesen", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bitte geben sie eine gültige Adresse ein..
        /// </summary>
        internal static string GbPalette_BtnLoad_Click_Bitte_geben_sie_eine_g_ltige_Adresse_ein_ {
            get {
                return ResourceManager.GetString("GbPalette_BtnLoad_Click_Bitte_geben_sie_eine_g_ltige_Adresse_ein_", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Keine Daten gefunden..
        /// </summary>
        internal static string GbPalette_BtnLoad_Click_Keine_Daten_gefunden_ {
            get {
                return ResourceManager.GetString("GbPalette_BtnLoad_Click_Keine_Daten_gefunden_", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to All inner coordinates: will you delete them?.
        /// </summary>
        internal static string GbPalette_MniDeleteCoordinates_Click_All_Inner_Coordinates_wil_you_delete_this_ {
            get {
                return ResourceManager.GetString("GbPalette_MniDeleteCoordinates_Click_All_Inner_Coordinates_wil_you_delete_this_", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Contours.
        /// </summary>
        internal static string GbPalette_Loaded_Contours {
            get {
                return ResourceManager.GetString("GbPalette_Loaded_Contours", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Der Contour sind schon Polylines zugewiesen. Polylines neu zuweisen?.
        /// </summary>
        internal static string GbPalette_BtnSelectSingle_Click_UpdatePlines {
            get {
                return ResourceManager.GetString("GbPalette_BtnSelectSingle_Click_UpdatePlines", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Die Folder ".
        /// </summary>
        internal static string GbPalette_MniDeleteFolder_Click_Die_Folder__ {
            get {
                return ResourceManager.GetString("GbPalette_MniDeleteFolder_Click_Die_Folder__", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to " und deren Inhalt löschen?.
        /// </summary>
        internal static string GbPalette_MniDeleteFolder_Click__und_deren_Inhalt_l_schen_ {
            get {
                return ResourceManager.GetString("GbPalette_MniDeleteFolder_Click__und_deren_Inhalt_l_schen_", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to " wirklich löschen?.
        /// </summary>
        internal static string GbPalette_MniEditDelete_Click__wirklich_l_schen_ {
            get {
                return ResourceManager.GetString("GbPalette_MniEditDelete_Click__wirklich_l_schen_", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Die Linie ".
        /// </summary>
        internal static string GbPalette_MniEditDelete_Click_die_L_ {
            get {
                return ResourceManager.GetString("GbPalette_MniEditDelete_Click_die_L_", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Die alten Daten wurden entfernt..
        /// </summary>
        internal static string OldDataRemoved {
            get {
                return ResourceManager.GetString("OldDataRemoved", resourceCulture);
            }
        }
    }
}
