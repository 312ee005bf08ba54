// Stand-in for the electromechanical core library: the data sets by which the electrical side
// hands its drawings, components, pins and wires to the core (attribute bags with their keys), and
// the document handles that name the drawing objects they come from.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;

namespace Autodesk.Mechatronics.Core
{
    /// <summary>A drawing object's handle, which the library gives both as a number and as its hexadecimal text.</summary>
    public struct HexHandle : IEquatable<HexHandle>
    {
        private readonly long _value;

        public HexHandle(long value) { _value = value; }

        public static implicit operator long(HexHandle handle) { return handle._value; }
        public static implicit operator HexHandle(long value) { return new HexHandle(value); }

        /// <summary>Reads hexadecimal text; text that is not a handle gives 0.</summary>
        public static implicit operator HexHandle(string text)
        {
            long value;
            return new HexHandle(long.TryParse(text, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value) ? value : 0);
        }

        public static bool operator ==(HexHandle a, HexHandle b) { return a._value == b._value; }
        public static bool operator !=(HexHandle a, HexHandle b) { return a._value != b._value; }
        public bool Equals(HexHandle other) { return _value == other._value; }
        public override bool Equals(object obj) { return obj is HexHandle && Equals((HexHandle)obj); }
        public override int GetHashCode() { return _value.GetHashCode(); }
        public override string ToString() { return _value.ToString("X", CultureInfo.InvariantCulture); }
    }

    /// <summary>A drawing object: the index of its drawing in the project (from 1) and its handle.</summary>
    public class DocHdlData : IEquatable<DocHdlData>
    {
        public DocHdlData(int docIndex, HexHandle handle)
        {
            DocIndex = docIndex;
            Handle = handle;
        }

        public int DocIndex { get; }
        public HexHandle Handle { get; }

        public bool IsValid() { return DocIndex > 0 && Handle != 0; }

        public bool Equals(DocHdlData other) { return other != null && DocIndex == other.DocIndex && Handle == other.Handle; }
        public override bool Equals(object obj) { return Equals(obj as DocHdlData); }
        public override int GetHashCode() { return DocIndex * 397 ^ Handle.GetHashCode(); }
        public override string ToString() { return DocIndex + ":" + Handle; }
    }

    /// <summary>Named values, set and read by the keys that each data class names.</summary>
    public class AttributeData
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        protected AttributeData() { }

        protected AttributeData(AttributeData other)
        {
            _values = new Dictionary<string, object>(other._values);
        }

        /// <summary>The value of a key; null when it is unset.</summary>
        public object GetAttributeValue(string key)
        {
            object value;
            return _values.TryGetValue(key, out value) ? value : null;
        }

        public void SetAttributeValue(string key, object value)
        {
            _values[key] = value;
        }
    }

    public class DrawingData : AttributeData
    {
        public const string INDEX = "Index";
        public const string NAME = "Name";
        public const string INSTALLATION = "Installation";
        public const string LOCATION = "Location";

        public Collection<ComponentData> Comps { get; set; }
    }

    /// <summary>A component of a drawing: its attributes, its drawing object and its pins.</summary>
    public class ComponentData : AttributeData
    {
        public const string NAME = "Name";
        public const string DISPNAME = "DisplayName";
        public const string ISDISPLACEID = "IsDisplaceId";
        public const string INSTCODE = "Installation";
        public const string LOCCODE = "Location";
        public const string CATALOGNUM = "CatalogNumber";
        public const string MFG = "Manufacturer";
        public const string ASSMCODE = "AssemblyCode";
        public const string CATEGORY = "Category";
        public const string DESC1 = "Description1";
        public const string DESC2 = "Description2";
        public const string DESC3 = "Description3";
        public const string ITEM = "ItemNumber";
        public const string RATING1 = "Rating1";
        public const string RATING2 = "Rating2";
        public const string ISPANEL = "IsPanel";

        public DocHdlData DocHdl { get; set; }
        public Collection<ComponentPinData> Pins { get; set; }

        /// <summary>The local id of the component made from this data (see Design.LocalIdOf); zero without a drawing object.</summary>
        public UIntPtr GetRawId()
        {
            return Design.LocalIdOf(DocHdl);
        }
    }

    public class TerminalData : ComponentData
    {
        public const string ACCESSORYNAME = "AccessoryName";

        public Collection<TerminalLevelData> LevelData { get; set; }
    }

    public class TerminalLevelData : AttributeData
    {
        public const string NUMBER = "Number";
        public const string LABEL = "Label";
        public const string INTERNALPINNAME = "InternalPinName";
        public const string EXTERNALPINNAME = "ExternalPinName";
    }

    public class CableData : ComponentData
    {
    }

    public class ConnectorCompData : ComponentData
    {
    }

    /// <summary>A pin: its index on the component (from 1), name and address, and the drawing objects it shows in.</summary>
    public class ComponentPinData : AttributeData
    {
        public const string INDEX = "Index";
        public const string NAME = "Name";
        public const string ADDR = "Address";

        public ComponentPinData() { }

        public ComponentPinData(ComponentPinData other)
            : base(other)
        {
            DocHdl = other.DocHdl;
            DocHdlCol = other.DocHdlCol == null ? null : new Collection<DocHdlData>(new List<DocHdlData>(other.DocHdlCol));
        }

        public DocHdlData DocHdl { get; set; }
        public Collection<DocHdlData> DocHdlCol { get; set; }

        public void AddDocHdlToCol(DocHdlData docHdl)
        {
            if (DocHdlCol == null)
                DocHdlCol = new Collection<DocHdlData>();
            if (!DocHdlCol.Contains(docHdl))
                DocHdlCol.Add(docHdl);
        }
    }

    /// <summary>One end of a wire: a component and its pin (both null when the pin is unknown).</summary>
    public class ConnectionPtData
    {
        public ConnectionPtData(ComponentData compData, ComponentPinData pinData)
        {
            CompData = compData;
            PinData = pinData;
        }

        public ComponentData CompData { get; }
        public ComponentPinData PinData { get; }
    }

    public class ConnectionData : AttributeData
    {
        public const string WIRENO = "WireNumber";
        public const string COLOR = "Color";
        public const string GAUGE = "Gauge";
        public const string CATALOGNUM = "CatalogNumber";
        public const string CABLE = "Cable";
        public const string CABLEINST = "CableInstallation";
        public const string CABLELOC = "CableLocation";
        public const string CABLECOLOR = "CableColor";

        public ConnectionData(ConnectionPtData from, ConnectionPtData to)
        {
            From = from;
            To = to;
        }

        public ConnectionPtData From { get; }
        public ConnectionPtData To { get; }
    }

    /// <summary>Which side wins when the two sides differ at a sync.</summary>
    public enum SyncSetting
    {
        SYNCSetting_Undefined = -1,
        SYNCSetting_ElectricalToMechanical = 0,
        SYNCSetting_MechanicalToElectrical = 1
    }
}
