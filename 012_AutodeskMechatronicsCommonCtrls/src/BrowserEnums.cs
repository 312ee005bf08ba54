using System;

namespace Autodesk.Mechatronics.CommonCtrls
{
    /// <summary>What the browser is doing, shown in its status bar.</summary>
    public enum BrowserStatus
    {
        Online = 0,
        LinkFileReadError = 1,
        LoadingData = 2,
        SyncingData = 3,
    }

    /// <summary>The link states of components; the browser's component filter combines them.</summary>
    [Flags]
    public enum CompState
    {
        Undefined = 0,
        LocalOnly = 1,
        PeerOnly = 2,
        Linked = 4,
        LinkedModified = 8,
    }

    /// <summary>Sort keys of tree items, in the order they are listed.</summary>
    public enum ItemSortOrder
    {
        Default = 0,
        Component = 1,
        Terminal = 2,
        TerminalAccessory = 3,
        Cable = 4,
    }

    /// <summary>What a surf from the browser looks for.</summary>
    public static class SurfTypeFilter
    {
        public const int Tag = 1;
        public const int TerminalStrip = 2;
        public const int WireNumber = 3;
    }

    /// <summary>The component properties that can be taken over from the other side.</summary>
    [Flags]
    public enum CompPropToExchange
    {
        None = 0,
        Manufacturer = 1,
        CatalogNumber = 2,
        AssemblyCode = 4,
        Category = 8,
        Descr1 = 16,
        Descr2 = 32,
        Descr3 = 64,
    }

    /// <summary>The wire properties that can be taken over from the other side.</summary>
    [Flags]
    public enum WirePropToExchange
    {
        None = 0,
        WireNumber = 1,
        Type = 2,
        Color = 4,
        Gauge = 8,
        Cable = 16,
        Length = 32,
    }
}
