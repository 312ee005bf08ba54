/*
 * Covers the LISP-callable XAML dialog functions and three view models: signal totals and the
 * footprint annotation presets and formats.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Electrical.XamlDialogs;
using Xunit;

namespace Electrical.Tests
{
    /// <summary>
    /// The LISP-called dialogs: their functions are registered with the host (their windows can't
    /// run here), and their view models give what the dialogs show.
    /// </summary>
    public class XamlDialogsTests
    {
        [Fact]
        public void EachDialogFunctionIsCalledAndStopsWhereWpfIsMissing()
        {
            // Builds ten quoted strings, " \"u1\"" through " \"u10\"", to fill the list arguments
            // the wire-number functions take.
            string ten = string.Concat(Enumerable.Range(1, 10).Select(i => " \"u" + i + "\""));
            // Each call must fail with TypeLoadException, showing the function is registered and
            // ran its arguments until it needed WPF.
            foreach (string call in new[]
            {
                "(ace_xaml_sigupdsamedwg 1 2)", "(ace_xaml_sigupdotherdwg 1 2 3)",
                "(ace_xaml_WireNumUpdSameDwg 2 \"W101\" (list" + ten + "))",
                "(ace_xaml_WireNumUpdOtherDwg 3 2 \"W101\" (list" + ten + "))",
                "(ace_xaml_WireNumExistingAttributeChoice 1 (list (list" + ten + ")))",
                "(ace_xaml_FootprintAnnoSetup \"%W\" \"%W\")"
            })
                Assert.StartsWith("; error: TypeLoadException", HostSession.Run(call));
        }

        [Fact]
        public void SignalUpdateViewModelsTotalTheArrows()
        {
            var same = new SigUpdSameDwgViewModel { SourceSignalCount = 1, DestinationSignalCount = 2 };
            var other = new SigUpdOtherDwgViewModel { SourceSignalCount = 4, DestinationSignalCount = 0, DrawingProcessCount = 2 };
            // The total is source plus destination: 1 + 2 = 3 and 4 + 0 = 4, with
            // DrawingProcessCount not counted.
            Assert.Equal(3, same.TotalSignalCount);
            Assert.Equal(4, other.TotalSignalCount);
        }

        [Fact]
        public void FootprintViewModelOffersMirroredPresetsAndTakesTheScriptsFormats()
        {
            var model = new FootprintAnnoSetupViewModel();
            List<TerminalWireFormatItem> presets = model.TerminalWireFormats.ToList();
            // There are 18 distinct display names, starting with None and its empty formats and
            // ending with Customized; each right format is the left split on spaces and reversed,
            // so "%G %W" pairs with "%W %G".
            Assert.Equal(18, presets.Select(p => p.DisplayValue).Distinct().Count());
            Assert.Equal(new[] { "None", "", "" }, new[] { presets[0].DisplayValue, presets[0].LeftWireFormat, presets[0].RightWireFormat });
            Assert.Equal("Customized", presets.Last().DisplayValue);
            Assert.All(presets, p => Assert.Equal(string.Join(" ", p.LeftWireFormat.Split(' ').Reverse()), p.RightWireFormat));

            var changed = new List<string>();
            model.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            // The second Init with the same values raises no change, so only the two wire-number
            // properties appear.
            model.Init("%G %W", "%W %G");
            model.Init("%G %W", "%W %G");
            Assert.Equal(new[] { "WireNumberLeft", "WireNumberRight" }, changed);
            Assert.Equal("%G %W", model.WireNumberLeft);
            // A null error for the left format; reading it through the indexer is what then raises
            // the IsValidData change checked last.
            Assert.Null(model["WireNumberLeft"]);
            Assert.Equal("IsValidData", changed.Last());
        }
    }
}
