/*
 * Holds a category's input, output and combo setting strings plus an overwrite flag, and keeps one
 * shared default instance in a static field. Initialize fills that default from
 * NativeMethods.GetPlcDefaultSettingString, and UnInitialize empties it again unless its overwrite
 * flag is set.
 */
namespace Autodesk.Ace.AceMigrationUtil.Process
{
    public class CategorySettings
    {
        public string inputStr;
        public string outputStr;
        public string comboStr;
        public bool overwrite;

        public CategorySettings()
        { }

        public CategorySettings(string inputStr, string outputStr, string comboStr, bool overwrite)
        {
            this.inputStr = inputStr;
            this.outputStr = outputStr;
            this.comboStr = comboStr;
            this.overwrite = overwrite;
        }

        public static CategorySettings DefaultCategory
        {
            get { return m_default; }
        }

        public static void Initialize()
        {
            // The native defaults are loaded only when all three strings are null or empty, so a
            // default with even one value already set is left untouched.
            if (string.IsNullOrEmpty(m_default.inputStr) && string.IsNullOrEmpty(m_default.outputStr) &&
                string.IsNullOrEmpty(m_default.comboStr))
            {
                m_default.inputStr = NativeMethods.GetPlcDefaultSettingString(PlcSettingStrType.IntputStr);
                m_default.outputStr = NativeMethods.GetPlcDefaultSettingString(PlcSettingStrType.OutputStr);
                m_default.comboStr = NativeMethods.GetPlcDefaultSettingString(PlcSettingStrType.ComboStr);
            }
        }

        public static void UnInitialize()
        {
            // A default whose overwrite flag is true keeps its strings; otherwise all three become
            // empty, so a later Initialize loads them again.
            if (m_default != null && !m_default.overwrite)
            {
                m_default.inputStr = string.Empty;
                m_default.outputStr = string.Empty;
                m_default.comboStr = string.Empty;
                m_default.overwrite = false;
            }
        }

        private static CategorySettings m_default = new CategorySettings();
    }
}
