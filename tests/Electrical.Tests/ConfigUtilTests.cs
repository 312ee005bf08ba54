/*
 * A ColumnWidths object keeps one string and writes it as a single Widths element. The test stores
 * two of them under different keys in the shared ConfigurationManager.Instance and saves it. A
 * separate manager instance then loads the saved configuration, which must give back both values
 * and null for an unknown key.
 */
using System.Xml;
using Autodesk.Electrical.ConfigUtil;
using Xunit;

namespace Electrical.Tests
{
    public class ConfigUtilTests
    {
        public class ColumnWidths : PersistentObjectBase
        {
            public string Widths { get; set; }

            protected override bool OnXmlIn(XmlReader reader, ConfigFileVersion ver)
            {
                // The element read here must have the name that OnXmlOut writes, or reading the
                // saved configuration back fails.
                Widths = reader.ReadElementString("Widths");
                return true;
            }

            protected override bool OnXmlOut(XmlWriter writer, ConfigFileVersion ver)
            {
                writer.WriteElementString("Widths", Widths);
                return true;
            }
        }

        /// <summary>
        /// The subclass gives a second manager, separate from Instance, so the values must come
        /// from what was saved.
        /// </summary>
        private class FreshManager : ConfigurationManager { }

        [Fact]
        public void SavedObjectIsReadBackByAFreshLoad()
        {
            ConfigurationManager.Instance["ColumnWidths"] = new ColumnWidths { Widths = "10;20;30" };
            ConfigurationManager.Instance["DbConfig"] = new ColumnWidths { Widths = "database" };
            Assert.True(ConfigurationManager.Instance.Save());

            var reloaded = new FreshManager();
            Assert.Equal("10;20;30", ((ColumnWidths)reloaded["ColumnWidths"]).Widths);
            Assert.Equal("database", ((ColumnWidths)reloaded["DbConfig"]).Widths);
            // A key that was never stored gives null.
            Assert.Null(reloaded["NoSuchKey"]);
        }
    }
}
