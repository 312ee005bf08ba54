/*
 * Writes small drawings into a folder for each test instance and checks ValidateDWGfile's verdict
 * and error text, one footprint rule at a time, along with the size comparison between an inch
 * drawing and its metric copy.
 */
using System.IO;
using Autodesk.Electrical.Eclass.ValidationRealDWG;
using Xunit;

namespace Electrical.Tests
{
    /// <summary>
    /// 017's checks of footprint drawings, on drawings of the host stand-in that the tests write.
    /// </summary>
    public class EclassValidationTests
    {
        private readonly string _folder = HostSession.NewFolder();

        private string Write(string name, string drawing)
        {
            string path = Path.Combine(_folder, name);
            File.WriteAllText(path, drawing);
            return path;
        }

        [Fact]
        public void FootprintThatKeepsTheRulesIsValid()
        {
            Assert.True(ValidateDWG.ValidateDWGfile(Write("good.dwg", EclassPackage.Drawing(2, 1)), false, out string errors), errors);
            // A drawing that passes returns no error text at all, not an empty message.
            Assert.Null(errors);
        }

        /// <summary>
        /// Each case adds one line to an otherwise valid 2 by 1 drawing and expects the matching
        /// error text.
        /// </summary>
        [Theory]
        [InlineData("LAYER HIDDEN", "layers other than 0: HIDDEN")]
        [InlineData("BLOCK B1", "other blocks: B1")]
        [InlineData("POINT 0 1,1", "point entity")]
        [InlineData("WIPEOUT 0 0.5,0.2 1.5,0.8", "wipeout")]
        [InlineData("ATTDEF 0 COLOR 0.1,0.1", "defined more than once: COLOR")]
        [InlineData("LINE 0 0,0 2,1\nATTDEF 0 WIRENOL 1,0.5", "wire number attributes lie inside the footprint: WIRENOL")]
        [InlineData("ATTDEF 0 NOTE 0.2,0.2", "unknown attributes")]
        [InlineData("$INSUNITS 1", "units must be unitless")]
        [InlineData("$INSBASE 9,9", "insertion point lies outside")]
        [InlineData("LINE 0 0,0 130,0", "extends too far")]
        [InlineData("$SAVEDBY Other", "not saved by the CAD host")]
        [InlineData("$ACADVER AC1024", "too old")]
        public void FootprintThatBreaksARuleGivesItsError(string line, string error)
        {
            string path = Write("bad.dwg", EclassPackage.Drawing(2, 1, line));

            Assert.False(ValidateDWG.ValidateDWGfile(path, false, out string errors));
            Assert.Contains(error, errors);
            // The error text names the checked file.
            Assert.Contains("bad.dwg", errors);
        }

        [Fact]
        public void MetricDrawingMustMatchTheInchDrawingInSize()
        {
            string inch = Write("a-inch.dwg", EclassPackage.Drawing(2, 1));

            // A metric width of 51.5 against 2 in (50.8 mm) passes, so small differences are
            // tolerated. A metric file still at 2 by 1 is rejected.
            Assert.True(ValidateDWG.CheckforFileExtents(inch, Write("a-mm.dwg", EclassPackage.Drawing(51.5, 25.4)), out _));
            Assert.False(ValidateDWG.CheckforFileExtents(inch, Write("b-mm.dwg", EclassPackage.Drawing(2, 1)), out string error));
            Assert.Contains("differ in size", error);
            // A missing file gives false with a "not found" error instead of throwing.
            Assert.False(ValidateDWG.ValidateDWGfile(Path.Combine(_folder, "none.dwg"), true, out error));
            Assert.Contains("not found", error);
        }
    }
}
