namespace Autodesk.Mechatronics.CommonCtrls.Resources
{
    /// <summary>The browser's strings, read from StringResource.resx for the current UI culture.</summary>
    internal class StringResource
    {
        private static System.Resources.ResourceManager resourceMan;

        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new System.Resources.ResourceManager("Autodesk.Mechatronics.CommonCtrls.Resources.StringResource", typeof(StringResource).Assembly);
                return resourceMan;
            }
        }

        internal static System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>Looks up a string like "Assembly Code".</summary>
        internal static string AssemblyCodeColumn => ResourceManager.GetString("AssemblyCodeColumn", Culture);

        /// <summary>Looks up a string like "Cable".</summary>
        internal static string CableColumn => ResourceManager.GetString("CableColumn", Culture);

        /// <summary>Looks up a string like "Cable Installation".</summary>
        internal static string CableInstallationColumn => ResourceManager.GetString("CableInstallationColumn", Culture);

        /// <summary>Looks up a string like "Cable Location".</summary>
        internal static string CableLocationColumn => ResourceManager.GetString("CableLocationColumn", Culture);

        /// <summary>Looks up a string like "Catalog Number".</summary>
        internal static string CatalogNoColumn => ResourceManager.GetString("CatalogNoColumn", Culture);

        /// <summary>Looks up a string like "Category".</summary>
        internal static string CategoryColumn => ResourceManager.GetString("CategoryColumn", Culture);

        /// <summary>Looks up a string like "Color".</summary>
        internal static string ColorColumn => ResourceManager.GetString("ColorColumn", Culture);

        /// <summary>Looks up a string like "State".</summary>
        internal static string compStateCol => ResourceManager.GetString("compStateCol", Culture);

        /// <summary>Looks up a string like "Description 1".</summary>
        internal static string Description1Column => ResourceManager.GetString("Description1Column", Culture);

        /// <summary>Looks up a string like "Description 2".</summary>
        internal static string Description2Column => ResourceManager.GetString("Description2Column", Culture);

        /// <summary>Looks up a string like "Description 3".</summary>
        internal static string Description3Column => ResourceManager.GetString("Description3Column", Culture);

        /// <summary>Looks up a string like "The file cannot be created".</summary>
        internal static string FileCannotCreate => ResourceManager.GetString("FileCannotCreate", Culture);

        /// <summary>Looks up a string like "The file format is not supported.".</summary>
        internal static string FileFormatNotSupported => ResourceManager.GetString("FileFormatNotSupported", Culture);

        /// <summary>Looks up a string like "From Component".</summary>
        internal static string FromComponentColumn => ResourceManager.GetString("FromComponentColumn", Culture);

        /// <summary>Looks up a string like "From Installation".</summary>
        internal static string FromInstallationColumn => ResourceManager.GetString("FromInstallationColumn", Culture);

        /// <summary>Looks up a string like "From Location".</summary>
        internal static string FromLocationColumn => ResourceManager.GetString("FromLocationColumn", Culture);

        /// <summary>Looks up a string like "From Pin".</summary>
        internal static string FromPinColumn => ResourceManager.GetString("FromPinColumn", Culture);

        /// <summary>Looks up a string like "Gauge".</summary>
        internal static string GaugeColumn => ResourceManager.GetString("GaugeColumn", Culture);

        /// <summary>Looks up a string like "Installation".</summary>
        internal static string InstallationColumn => ResourceManager.GetString("InstallationColumn", Culture);

        /// <summary>Looks up a string like "Installation: {0}".</summary>
        internal static string InstallationTTFormat => ResourceManager.GetString("InstallationTTFormat", Culture);

        /// <summary>Looks up a string like "Item Number".</summary>
        internal static string ItemNoColumn => ResourceManager.GetString("ItemNoColumn", Culture);

        /// <summary>Looks up a string like "Length".</summary>
        internal static string LengthColumn => ResourceManager.GetString("LengthColumn", Culture);

        /// <summary>Looks up a string like "Linked".</summary>
        internal static string LinkedComps => ResourceManager.GetString("LinkedComps", Culture);

        /// <summary>Looks up a string like "Linked with differences".</summary>
        internal static string LinkedWithDiffComps => ResourceManager.GetString("LinkedWithDiffComps", Culture);

        /// <summary>Looks up a string like "Local only".</summary>
        internal static string LocalComps => ResourceManager.GetString("LocalComps", Culture);

        /// <summary>Looks up a string like "Location".</summary>
        internal static string LocationColumn => ResourceManager.GetString("LocationColumn", Culture);

        /// <summary>Looks up a string like "Location: {0}".</summary>
        internal static string LocationTTFormat => ResourceManager.GetString("LocationTTFormat", Culture);

        /// <summary>Looks up a string like "Manufacturer".</summary>
        internal static string ManufacturerColumn => ResourceManager.GetString("ManufacturerColumn", Culture);

        /// <summary>Looks up a string like "Node {0}".</summary>
        internal static string PinNodeLabel => ResourceManager.GetString("PinNodeLabel", Culture);

        /// <summary>Looks up a string like "Pin: {0}".</summary>
        internal static string PinNumberTTFormat => ResourceManager.GetString("PinNumberTTFormat", Culture);

        /// <summary>Looks up a string like "Rating 1".</summary>
        internal static string Rating1Column => ResourceManager.GetString("Rating1Column", Culture);

        /// <summary>Looks up a string like "Rating 2".</summary>
        internal static string Rating2Column => ResourceManager.GetString("Rating2Column", Culture);

        /// <summary>Looks up a string like "The link file cannot be read.".</summary>
        internal static string StatusMsgLinkFileError => ResourceManager.GetString("StatusMsgLinkFileError", Culture);

        /// <summary>Looks up a string like "Loading data...".</summary>
        internal static string StatusMsgLoadingData => ResourceManager.GetString("StatusMsgLoadingData", Culture);

        /// <summary>Looks up a string like "Synchronizing...".</summary>
        internal static string StatusMsgSyncingData => ResourceManager.GetString("StatusMsgSyncingData", Culture);

        /// <summary>Looks up a string like "Last refreshed:".</summary>
        internal static string StatusMsgTimeStampPrefix => ResourceManager.GetString("StatusMsgTimeStampPrefix", Culture);

        /// <summary>Looks up a string like "Tag".</summary>
        internal static string TagColumn => ResourceManager.GetString("TagColumn", Culture);

        /// <summary>Looks up a string like "Terminal {0}, level {1} {2}".</summary>
        internal static string TerminalLevelTTFormat => ResourceManager.GetString("TerminalLevelTTFormat", Culture);

        /// <summary>Looks up a string like "Terminal Number".</summary>
        internal static string TerminalNoColumn => ResourceManager.GetString("TerminalNoColumn", Culture);

        /// <summary>Looks up a string like "Terminal Strip".</summary>
        internal static string TerminalStripColumn => ResourceManager.GetString("TerminalStripColumn", Culture);

        /// <summary>Looks up a string like "To Component".</summary>
        internal static string ToComponentColumn => ResourceManager.GetString("ToComponentColumn", Culture);

        /// <summary>Looks up a string like "To Installation".</summary>
        internal static string ToInstallationColumn => ResourceManager.GetString("ToInstallationColumn", Culture);

        /// <summary>Looks up a string like "To Location".</summary>
        internal static string ToLocationColumn => ResourceManager.GetString("ToLocationColumn", Culture);

        /// <summary>Looks up a string like "To Pin".</summary>
        internal static string ToPinColumn => ResourceManager.GetString("ToPinColumn", Culture);

        /// <summary>Looks up a string like "Type".</summary>
        internal static string TypeColumn => ResourceManager.GetString("TypeColumn", Culture);

        /// <summary>Looks up a string like "(undefined)".</summary>
        internal static string UndefinedMarker => ResourceManager.GetString("UndefinedMarker", Culture);

        /// <summary>Looks up a string like "Not linked".</summary>
        internal static string UnlinkedComps => ResourceManager.GetString("UnlinkedComps", Culture);

        /// <summary>Looks up a string like "Wire ID".</summary>
        internal static string WireIdColumn => ResourceManager.GetString("WireIdColumn", Culture);

        /// <summary>Looks up a string like "Wire Number".</summary>
        internal static string WireNoColumn => ResourceManager.GetString("WireNoColumn", Culture);

        /// <summary>Looks up a string like "Excel files (*.xls)|*.xls|CSV files (*.csv)|*.csv".</summary>
        internal static string XlsCsvFilterString => ResourceManager.GetString("XlsCsvFilterString", Culture);
    }
}
