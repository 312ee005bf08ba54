/*
 * Picks a lookup strategy for a drawing component from its runtime type, runs the lookup and keeps
 * the result pairs. ComponentFinderFactory maps types to creator delegates, which its static
 * constructor fills. CreateFinder walks from the object's own type up through its base types and
 * uses the first creator it finds. The chosen finder's Find passes a component type to
 * LinkHelper.FindComponent, retries once after flushing the project database, and stores what it
 * gets in CompDataResults for HasValidResult and callers to read. A cable converter supplies
 * CableData objects to its base converter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Electrical.Project;

using Autodesk.AutoCAD.EditorInput;

using Autodesk.Mechatronics.Core;


namespace Autodesk.Electrical.Mechatronics
{
    /// <summary>
    /// Pairs a document name with a ComponentData; both are set only through the constructor.
    /// </summary>
    internal class FinderDataItem
    {
        public FinderDataItem(string docName, ComponentData data)
        {
            this.DocName = docName;
            this.Data = data;
        }
        public String DocName { get; private set; }
        public ComponentData Data { get; private set; }
    }
    /// <summary>
    /// One lookup result with a component side and a panel side; either may be null, and
    /// HasValidResult accepts a result where only one of them is set.
    /// </summary>
    internal class FinderData
    {
        public FinderData(FinderDataItem compData, FinderDataItem panelData)
        {
            this.CompData = compData;
            this.PanelData = panelData;
        }
        public FinderDataItem CompData { get; private set; }
        public FinderDataItem PanelData { get; private set; }
    }

    
    internal class ComponentFinderFactory
    {
        /// <summary>
        /// Keyed by exact type; CreateFinder climbs base types to find a key, so a subclass with no
        /// entry of its own inherits its nearest registered ancestor's creator.
        /// </summary>
        private static Dictionary<Type, Func<ComponentFinder>> _finderCreators;
        static ComponentFinderFactory()
        {
            _finderCreators = new Dictionary<Type, Func<ComponentFinder>>();

            RegisterFinderCreator(typeof(Component), GenericComponentFinder.CreateInstance);
            RegisterFinderCreator(typeof(Terminal), TerminalFinder.CreateInstance);
            RegisterFinderCreator(typeof(TerminalAccessory), TerminalFinder.CreateInstance);
        }

        /// <summary>
        /// Example: a TerminalAccessory hits its own entry on the first step and gets a
        /// TerminalFinder, while a Component subclass with no entry climbs to typeof(Component) and
        /// gets a GenericComponentFinder; null comes back for a null comp or when no creator is
        /// found.
        /// </summary>
        public static ComponentFinder CreateFinder(Component comp)
        {
            if (comp == null)
            {
                return null;
            }            
            Func<ComponentFinder> creator = null;            
            //Perform inheritance check
            for (Type t = comp.GetType(); t != null; t = t.BaseType)
            {
                if (_finderCreators.TryGetValue(t, out creator))
                {
                    break;
                }
            }
            if (creator == null)
            {
                return null;
            }

            return creator();
        }
        /// <summary>
        /// The indexer assignment replaces any creator already stored for the type, so a later
        /// registration overrides the defaults set in the static constructor.
        /// </summary>
        public static void RegisterFinderCreator(Type type, Func<ComponentFinder> creator)
        {
            _finderCreators[type] = creator;
        }
    }

    internal abstract class ComponentFinder
    {
        public abstract bool Find(String docName, String objHandle);

        public Collection<FinderData> CompDataResults { get; set; }

        /// <summary>
        /// At most two lookups: the retry runs when the first returns null, an empty collection or
        /// a first entry without CompData, and the second outcome is stored even if it is also
        /// empty.
        /// </summary>
        protected bool Find<T>(String docName, String objHandle) where T : Component
        {
            Collection<FinderData> compFinderResults = null;
            LinkHelper.FindComponent<T>(docName, objHandle,out compFinderResults);

            //If comp is not found, flush data from database and retry
            if (compFinderResults == null ||
                compFinderResults.Count == 0 ||
                compFinderResults[0].CompData == null)
            {
                ClientApp.FlushProjectDb(false);
                LinkHelper.FindComponent<T>(docName, objHandle, out compFinderResults);
            }
            this.CompDataResults = compFinderResults;
            return this.HasValidResult();
        }

        /// <summary>
        /// Only the first entry is inspected. A first entry with only PanelData counts as valid
        /// here, although Find&lt;T&gt; still flushes and retries for it.
        /// </summary>
        public bool HasValidResult()
        {
            return (this.CompDataResults != null &&
                    this.CompDataResults.Count != 0 &&
                    (this.CompDataResults[0].CompData != null || this.CompDataResults[0].PanelData != null));
        }
    }

    internal class GenericComponentFinder : ComponentFinder
    {
        public static ComponentFinder CreateInstance()
        {
            return new GenericComponentFinder();
        }
        public override bool Find(string docName, string objHandle)
        {
            // Component as T means the generic lookup; TerminalFinder passes Terminal instead.
            return this.Find<Component>(docName, objHandle);
        }
    }
    
    internal class TerminalFinder : ComponentFinder
    {
        public static ComponentFinder CreateInstance()
        {
            return new TerminalFinder();
        }
        public override bool Find(string docName, string objHandle)
        {
            return this.Find<Terminal>(docName, objHandle);
        }
    }

    internal class DsToMtCableDataConverter : DsToMtCompDataConverter
    {
        protected DsToMtCableDataConverter() : base() { }
        protected DsToMtCableDataConverter(MtDataCacheHelper cache) : base(cache) { }
        /// <summary>
        /// Constructors are protected, so instances are made through this creator that takes the
        /// cache.
        /// </summary>
        public static DsToMtDataConverter CreateInstance(MtDataCacheHelper cache)
        {
            return new DsToMtCableDataConverter(cache);
        }

        /// <summary>
        /// Overrides the base converter's creation hook to return a new CableData on every call.
        /// </summary>
        protected override ComponentData InstantiateCompData()
        {
            return new CableData();
        }
    }
}
