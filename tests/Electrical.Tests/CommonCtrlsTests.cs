/*
 * Checks two pieces of the shared controls library. The first test writes per-project settings to
 * a stream keyed by a project GUID, reads them back through a read stream for the same GUID, and
 * compares them. The second test sorts ItemDescriptions by their sort keys.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Mechatronics.CommonCtrls;
using Xunit;

namespace Electrical.Tests
{
    public class CommonCtrlsTests
    {
        [Fact]
        public void PerProjectSettingsAreSavedAndLoadedBackByProjectGuid()
        {
            string guid = Guid.NewGuid().ToString();
            // The first location is unchecked and the second keeps its default, which reads back
            // as True.
            var settings = new PerProjectSettings
            {
                ComponentStates = CompState.PeerOnly | CompState.LinkedModified,
                InstallationLocations = new List<PersInstLoc> { new PersInstLoc("+A", "-1") { IsChecked = false }, new PersInstLoc("+A", "-2") },
            };
            using (Stream stream = StorageManager.Instance.GetPerProjectStreamForWrite(guid))
                settings.SaveTo(stream);

            PerProjectSettings loaded;
            using (Stream stream = StorageManager.Instance.GetPerProjectStreamForRead(guid))
                loaded = PersistentObject.LoadFrom<PerProjectSettings>(stream);

            Assert.Equal(CompState.PeerOnly | CompState.LinkedModified, loaded.ComponentStates);
            Assert.Equal(new[] { "+A -1 False", "+A -2 True" },
                loaded.InstallationLocations.Select(l => l.Installation + " " + l.Location + " " + l.IsChecked));
            // A GUID that was never written gives no read stream (null).
            Assert.Null(StorageManager.Instance.GetPerProjectStreamForRead(Guid.NewGuid().ToString()));
        }

        [Fact]
        public void ItemDescriptionsSortByKindThenNaturallyByKeysAndName()
        {
            // The first sort key is the item kind, and an optional second key, such as the strip
            // name, groups terminals.
            ItemDescription Item(string text, params object[] orders) { return new ItemDescription(text, orders.ToList()); }
            var items = new List<ItemDescription>
            {
                Item("X10: 1", ItemSortOrder.Terminal, "X10"),
                Item("W1", ItemSortOrder.Cable),
                Item("X2: 10", ItemSortOrder.Terminal, "X2"),
                Item("k10", ItemSortOrder.Component),
                Item("X2: 9", ItemSortOrder.Terminal, "X2"),
                Item("K2", ItemSortOrder.Component),
                new ItemDescription("(undefined)"),
            };
            // The item with no keys sorts first. Then come components, with K2 before k10 whatever
            // the case, then terminals, with strip X2 before X10 and 9 before 10, and cables last.
            items.Sort();
            Assert.Equal(new[] { "(undefined)", "K2", "k10", "X2: 9", "X2: 10", "X10: 1", "W1" }, items.Select(i => i.ToString()));

            // Any item sorts before null.
            Assert.Equal(-1, Item("A").CompareTo(null));
            // An item whose first key is a kind sorts after one whose first key is the string
            // "zzz".
            Assert.Equal(1, Item("b", ItemSortOrder.Component).CompareTo(Item("a", "zzz")));
        }
    }
}
