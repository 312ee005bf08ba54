// Stand-in for the CAD host's prompt API (Autodesk.AutoCAD.EditorInput): the options and result
// of a selection, which the editor reads from the next line of input.
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus
    {
        Error = -5002,
        Cancel = -5002 + 1,
        None = 5000,
        OK = 5100
    }

    public sealed class PromptSelectionOptions
    {
        public bool SingleOnly { get; set; }
        public bool SelectEverythingInAperture { get; set; }
    }

    public sealed class SelectedObject
    {
        internal SelectedObject(ObjectId id) { ObjectId = id; }
        public ObjectId ObjectId { get; }
    }

    public sealed class SelectionSet : IEnumerable
    {
        private readonly List<SelectedObject> _objects;

        internal SelectionSet(List<SelectedObject> objects) { _objects = objects; }

        public int Count { get { return _objects.Count; } }
        public SelectedObject this[int index] { get { return _objects[index]; } }
        public IEnumerator GetEnumerator() { return _objects.GetEnumerator(); }
    }

    public sealed class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value)
        {
            Status = status;
            Value = value;
        }

        public PromptStatus Status { get; }
        public SelectionSet Value { get; }
    }
}
