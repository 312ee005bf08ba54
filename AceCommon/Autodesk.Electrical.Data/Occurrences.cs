using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Text.Json.Serialization;

namespace Autodesk.Electrical.Data
{
    /// <summary>An object of the project data with its named attributes (CAT, MFG, DESC1, ...).</summary>
    public interface DataObject
    {
        OrderedDictionary Attributes { get; }
    }

    /// <summary>
    /// The kinds of occurrences, as flags: the kind of one occurrence, or the kinds a query takes.
    /// A schematic parent is also PARENT, a schematic child CHILD and a panel footprint COMPONENT.
    /// </summary>
    [Flags]
    public enum OccType
    {
        None = 0,
        Schematic = 1,
        Child = 2,
        Panel = 4,
        Symbol = 8,
        TerminalSchematic = 16,
        Terminal = 32,
        PARENT = Schematic,
        CHILD = Child,
        COMPONENT = Panel,
        MARKER_PANEL = Terminal,
        ROUTING_HARNESS = 64,
        GUIDE = 128,
        ALLCOMPS = Schematic | Child | Panel | Symbol | TerminalSchematic | Terminal
    }

    /// <summary>The generic type of a component occurrence; Undefined (NONE) for a plain one.</summary>
    public enum OccGenericType
    {
        Undefined = 0,
        NONE = Undefined,
        Plc,
        ConnectorFemale,
        ConnectorMale,
        Wire,
        Arrow,
        ACAD,
        PARAM
    }

    /// <summary>
    /// Names an occurrence: its drawing (by path and by index in the project) and its entity handle
    /// in that drawing. An index below 1 means the index is not known.
    /// </summary>
    public class OccID
    {
        public OccID() { }

        public OccID(string drawingPath, string entityHandle, int drawingIndex)
        {
            DrawingPath = drawingPath;
            EntityHandle = entityHandle;
            DrawingIndex = drawingIndex;
        }

        public string DrawingPath { get; set; }
        public string EntityHandle { get; set; }
        public int DrawingIndex { get; set; }

        /// <summary>The entity handle as a number; 0 when there is none.</summary>
        [JsonIgnore]
        public long HexEntityHandle
        {
            get
            {
                long value;
                return long.TryParse(ToHexEntityHandle(EntityHandle), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value) ? value : 0;
            }
        }

        /// <summary>A handle in its one written form: upper-case hexadecimal without leading zeros ("00a1" gives "A1").</summary>
        public static string ToHexEntityHandle(string handle)
        {
            long value;
            if (string.IsNullOrEmpty(handle) || !long.TryParse(handle.Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
                return handle;
            return value.ToString("X", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>The tag of a component with its installation and location codes; equal tags name one component.</summary>
    public class ComponentTag : IEquatable<ComponentTag>
    {
        public ComponentTag() { }

        public ComponentTag(string tag, string installation, string location)
        {
            Tag = tag;
            Installation = installation;
            Location = location;
        }

        public string Tag { get; set; }
        public string Installation { get; set; }
        public string Location { get; set; }

        public bool Equals(ComponentTag other)
        {
            return other != null && string.Equals(Tag, other.Tag, StringComparison.OrdinalIgnoreCase)
                && string.Equals(Installation ?? "", other.Installation ?? "", StringComparison.OrdinalIgnoreCase)
                && string.Equals(Location ?? "", other.Location ?? "", StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj) { return Equals(obj as ComponentTag); }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode((Installation ?? "") + "+" + (Location ?? "") + "-" + (Tag ?? ""));
        }
    }

    public class Occurrence : DataObject
    {
        public OccID ID { get; set; }
        public OccType OccurrenceType { get; set; }
        public OccGenericType OccurrenceGenericType { get; set; }
        public ComponentTag Tag { get; set; }

        [JsonConverter(typeof(AttributesJsonConverter))]
        public OrderedDictionary Attributes { get; set; } = new OrderedDictionary();
    }

    /// <summary>Writes attributes as a JSON object and reads them back with their text as text, so that a copy made through JSON keeps them.</summary>
    internal sealed class AttributesJsonConverter : JsonConverter<OrderedDictionary>
    {
        public override OrderedDictionary Read(ref System.Text.Json.Utf8JsonReader reader, Type typeToConvert, System.Text.Json.JsonSerializerOptions options)
        {
            var attributes = new OrderedDictionary();
            while (reader.Read() && reader.TokenType == System.Text.Json.JsonTokenType.PropertyName)
            {
                string name = reader.GetString();
                reader.Read();
                attributes[name] = reader.TokenType == System.Text.Json.JsonTokenType.String ? reader.GetString()
                    : reader.TokenType == System.Text.Json.JsonTokenType.Null ? null
                    : (object)System.Text.Json.JsonDocument.ParseValue(ref reader).RootElement.ToString();
            }
            return attributes;
        }

        public override void Write(System.Text.Json.Utf8JsonWriter writer, OrderedDictionary value, System.Text.Json.JsonSerializerOptions options)
        {
            writer.WriteStartObject();
            foreach (System.Collections.DictionaryEntry entry in value)
            {
                writer.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                System.Text.Json.JsonSerializer.Serialize(writer, entry.Value, options);
            }
            writer.WriteEndObject();
        }
    }

    /// <summary>An occurrence of a component: a symbol or footprint in a drawing, with its pins.</summary>
    public class ComponentOcc : Occurrence
    {
        /// <summary>The component this is an occurrence of; for a terminal, the core library's Terminal.</summary>
        [JsonIgnore]
        public DataObject Component { get; set; }

        public Collection<ComponentPinOcc> Pins { get; set; } = new Collection<ComponentPinOcc>();
    }

    public class TerminalOcc : ComponentOcc
    {
        /// <summary>The terminal number shown on this occurrence.</summary>
        public string Number { get; set; }
    }

    /// <summary>A schematic terminal: one level (1-based) of a terminal.</summary>
    public class TerminalSchOcc : TerminalOcc
    {
        public int LevelIndex { get; set; }
    }

    /// <summary>A terminal in a panel drawing.</summary>
    public class TerminalPanelOcc : TerminalOcc
    {
    }

    /// <summary>A pin (connection point) of a component occurrence.</summary>
    public class ComponentPinOcc
    {
        public OccID ID { get; set; }
        /// <summary>The pin's number as shown (TERM).</summary>
        public string Term { get; set; }
        /// <summary>The pin's code in the symbol, such as 1, 2 or 1P.</summary>
        public string TermCode { get; set; }
        public string TermDesc { get; set; }
        public string Address { get; set; }
    }

    /// <summary>A level of a terminal (TERM, LABEL, PINL, PINR).</summary>
    public class TermLevel : DataObject
    {
        public OrderedDictionary Attributes { get; } = new OrderedDictionary();
    }

    /// <summary>A drawing of the project: its path and its index in the project (from 1).</summary>
    public class Drawing
    {
        public Drawing(OccID id)
        {
            ID = id;
        }

        public OccID ID { get; }
        public int Index { get { return ID.DrawingIndex; } }
    }

    /// <summary>One end of a wire: the component occurrence and its pin.</summary>
    public class CompOccConnPt
    {
        public OccID CompOccId { get; set; }
        public OccID PinOccId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

    /// <summary>A wire between two pins, with its attributes (WIRENO, WIRECOLOR, ...) and the cable it belongs to.</summary>
    public class CompOccConn : DataObject
    {
        public OrderedDictionary Attributes { get; } = new OrderedDictionary();
        public CompOccConnPt ConnPtAtStart { get; set; }
        public CompOccConnPt ConnPtAtEnd { get; set; }
        public OccID CableOccId { get; set; }
    }
}
