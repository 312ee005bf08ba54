// Stand-in for the electromechanical core library: its Terminal is also the electrical data's
// terminal (Autodesk.Electrical.Data): the two libraries name one type, which carries the data
// side's members too (its attributes, its levels by 1-based index, whether it is an accessory).
// The project data makes it by name from its attributes and levels.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Autodesk.Electrical.Data;

namespace Autodesk.Mechatronics.Core
{
    public partial class Terminal : DataObject
    {
        private readonly Collection<TermLevel> _termLevels = new Collection<TermLevel>();

        public Terminal()
        {
        }

        /// <summary>A terminal as the project data gives it: its levels carry TERM, LABEL, PINL and PINR.</summary>
        public Terminal(OrderedDictionary attributes, Collection<TermLevel> levels, bool isAccessory)
        {
            Attributes = attributes;
            IsAccessory = isAccessory;
            foreach (TermLevel level in levels)
            {
                _termLevels.Add(level);
                TerminalLevel added = AddLevel(level.Attributes["TERM"] as string, level.Attributes["LABEL"] as string);
                added.InternalPin.Name = level.Attributes["PINL"] as string;
                added.ExternalPin.Name = level.Attributes["PINR"] as string;
            }
        }

        public OrderedDictionary Attributes { get; } = new OrderedDictionary();

        public bool IsAccessory { get; }

        /// <summary>The data side's level by its 1-based index; null when there is none.</summary>
        public TermLevel this[int levelIndex]
        {
            get { return levelIndex >= 1 && levelIndex <= _termLevels.Count ? _termLevels[levelIndex - 1] : null; }
        }
    }
}
