/*
 * Routes accepted property differences between paired mechatronics elements to a handler chosen by
 * flag type, and for components writes the peer's values onto the local drawing entities.
 * GetDwgGroups resolves each id pair's local component to an upper-cased drawing name and entity
 * handle, and groups the resulting contexts per drawing. When there is exactly one drawing group,
 * TryAcceptDiffsForSingleElement builds a LISP argument buffer, stores it in a static field,
 * records the pending accept in GlobalAccCompData and queues the ace_accept_single_component_diffs
 * command, which reads the buffer back through AEGetAcceptSingleCompDiffsData. DoAcceptDiffs
 * instead calls wd_sed_edit_this_component directly for each handle of a context. The static
 * buffer and GlobalAccCompData are state shared with the LISP callbacks, so they are set before
 * the command is queued.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using AceMt;
using Autodesk.ACE.LispUtil;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.Mechatronics.CommonCtrls;
using Autodesk.Mechatronics.Core;

namespace Autodesk.Electrical.Mechatronics
{
    /// <summary>
    /// Maps the flag enum type of a diff set to the singleton handler for it; any type other than
    /// the two checked yields null.
    /// </summary>
    internal class AcceptDiffsHandlerFactory
    {
        public static AcceptDiffsHandler GetHandlerInstance(Type type)
        {
            if (type == typeof(CompPropToExchange))
            {
                return AcceptCompDiffsHandler.Instance;
            }
            else if (type == typeof(WirePropToExchange))
            {
                return AcceptWireDiffsHandler.Instance;
            }
            else
                return null;
        }
    }

    /// <summary>
    /// One element to accept: its local/peer id pair, the drawing handles to edit and the accept
    /// mode computed by GetDwgGroups.
    /// </summary>
    internal class ElemDiffsContext
    {
        public IdPair MtIdPair { get; set; }
        public Collection<Handle> Handles { get; set; }
        public AcceptDiffsMode Mode { get; set; }
    }

    /// <summary>
    /// T is the flags enum type; the component handler throws NotSupportedException unless T is
    /// CompPropToExchange.
    /// </summary>
    internal abstract class AcceptDiffsHandler
    {
        public abstract Dictionary<string, Collection<ElemDiffsContext>> GetDwgGroups(ICollection<IdPair> mtIdPairs);
        public abstract bool TryAcceptDiffsForSingleElement<T>(Dictionary<IdPair, T> elemDiffs, Dictionary<string, Collection<ElemDiffsContext>> dwgGroups);
        public abstract void DoAcceptDiffs<T>(ElemDiffsContext ctx, T propFlags);
    }

    /// <summary>
    /// Record of the component accept in progress; OnParentAcceptCompleted acts only while
    /// IsInitialized is true.
    /// </summary>
    public class AcceptCompData
    {
        public string UpdateDocName = string.Empty;
        public string UpdateEntHandle = string.Empty;
        public UIntPtr LocalId = UIntPtr.Zero;
        public UIntPtr PeerId = UIntPtr.Zero;
        public bool IsInitialized = false;
        /// <summary>
        /// Requires a non-empty document name and handle, a nonzero local id and a prior successful
        /// Initialize; PeerId may still be zero.
        /// </summary>
        public bool IsValid()
        {
            if (string.IsNullOrEmpty(this.UpdateDocName) || string.IsNullOrEmpty(this.UpdateEntHandle) || IsInitialized == false
                || this.LocalId == UIntPtr.Zero)
                return false;

            return true;
        }

        /// <summary>
        /// On an empty name or handle, or a zero local id, it returns without touching any field,
        /// so earlier data and IsInitialized stay as they were.
        /// </summary>
        public void Initialize(string docName, string entHandle, UIntPtr localId, UIntPtr peerId)
        {
            if (string.IsNullOrEmpty(docName) ||
                string.IsNullOrEmpty(entHandle) ||
                localId == UIntPtr.Zero)
                return;

            UpdateDocName = docName;
            UpdateEntHandle = entHandle;
            LocalId = localId;
            PeerId = peerId;
            IsInitialized = true;
        }

        public void Reset()
        {
            UpdateDocName = string.Empty;
            UpdateEntHandle = string.Empty;
            LocalId = UIntPtr.Zero;
            PeerId = UIntPtr.Zero;
            IsInitialized = false;
        }
    }

    internal class AcceptCompDiffsHandler : AcceptDiffsHandler
    {
        private static AcceptCompDiffsHandler _instance;
        private AcceptCompDiffsHandler() { }
        /// <summary>
        /// Created on first access; the private constructor makes Instance the only way to obtain
        /// the handler.
        /// </summary>
        public static AcceptCompDiffsHandler Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AcceptCompDiffsHandler();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Set by TryAcceptDiffsForSingleElement just before the LISP command is queued and read by
        /// OnParentAcceptCompleted.
        /// </summary>
        public static AcceptCompData GlobalAccCompData = new AcceptCompData();

        /// <summary>
        /// Arguments waiting for the queued LISP command; null when nothing is pending.
        /// </summary>
        static ResultBuffer _acceptSingleCompDiffsCmdBuf = null;

        //called by LISP
        //to get data for editing the selected ent in the src drawing
        [LispFunction("AEGetAcceptSingleCompDiffsData")]
        public static ResultBuffer GetAcceptSingleCompDiffsData(ResultBuffer args)
        {
            // Returns the stored buffer without clearing it, so LISP can read it more than once
            // until AEClearAcceptSingleCompDiffsData runs.
            return _acceptSingleCompDiffsCmdBuf;
        }

        //called by LISP
        [LispFunction("AEClearAcceptSingleCompDiffsData")]
        public static ResultBuffer ClearAcceptSingleCompDiffsData(ResultBuffer args)
        {
            _acceptSingleCompDiffsCmdBuf = null;
            return null;
        }

        //called by LISP
        [LispFunction("AEOnParentAcceptCompleted")]
        public static ResultBuffer OnParentAcceptCompleted(ResultBuffer args)
        {
            // Forwards the LISP arguments only while an accept is recorded and
            // CheckClientQueueStatus returns false.
            if (GlobalAccCompData.IsInitialized && !ClientApp.CheckClientQueueStatus())
                ClientApp.UpdateComponentForAccept(args);
            return null;
        }

        public override Dictionary<string, Collection<ElemDiffsContext>> GetDwgGroups(ICollection<IdPair> mtIdPairs)
        {
            if (mtIdPairs == null)
                return null;

            //Dictionary<doc number, doc fullname> 
            Dictionary<int, string> docNumToDocFullName = null;
            // The project store helper is disposed right after the drawing names are read, so only
            // the returned dictionary is kept.
            string catalogPath = LispUtil.getCatalogFile();
            using (var helper = ProjectStoreHelper.CreateInstance(catalogPath, AceMgdUtils.ProjectUtil.GetAltCatalogFile()))
            {
                if (helper != null && helper.ProjectStore != null)
                {
                    //note: the index in fragment is 0-based, while the doc num is 1-based
                    docNumToDocFullName = helper.ProjectStore.getAllDrawingNames(); //note: index starts from 1
                }
            }
            // Without the drawing-name table no element can be placed in a group.
            if (docNumToDocFullName == null)
                return null;

            // Every context gets the same mode: two or more pairs give Schematic, a single pair
            // gives Report; for example 3 pairs produce three Schematic contexts.
            var mode = (mtIdPairs.Count > 1) ? AcceptDiffsMode.Schematic : AcceptDiffsMode.Report;
            var dwgToIdPairMap = new Dictionary<string, Collection<ElemDiffsContext>>();
            foreach (var item in mtIdPairs)
            {
                // Pairs whose local component, document handle data or drawing name cannot be
                // resolved are skipped without error.
                var localComp = ClientApp.GetComponent(item.LocalId, UIntPtr.Zero);
                if (localComp == null)
                    continue;

                var compDocHdl = (localComp as DesignElement).NativeId as DocHdlData;
                if (compDocHdl == null)
                    continue;

                string docName = null;
                // Only positive indexes present in the table are used, because the drawing numbers
                // start at 1.
                if (compDocHdl.DocIndex > 0 && docNumToDocFullName.ContainsKey(compDocHdl.DocIndex))
                {
                    docName = docNumToDocFullName[compDocHdl.DocIndex];
                    docName = docName.ToUpper(); //make sure same caps, otherwise the docs would be differential if some dwgs are in lowercase, some in upper
                }

                if (string.IsNullOrEmpty(docName))
                    continue;
                
                Collection<ElemDiffsContext> ctxs = null;
                // The group is created on the first element seen for a drawing, and each element
                // adds its own context holding a single handle.
                if (dwgToIdPairMap.TryGetValue(docName, out ctxs) == false)
                {
                    ctxs = new Collection<ElemDiffsContext>();
                    dwgToIdPairMap[docName] = ctxs;
                }
                if (ctxs != null)
                {
                    var handles = new Collection<Handle> { new Handle(compDocHdl.Handle) };
                    var ctx = new ElemDiffsContext() { MtIdPair = item, Handles = handles, Mode = mode };
                    ctxs.Add(ctx);
                }
            }

            // An empty map is returned as null, so callers see the same result as for an
            // unreadable project.
            return dwgToIdPairMap.Count > 0 ? dwgToIdPairMap : null;
        }

        public override bool TryAcceptDiffsForSingleElement<T>(Dictionary<IdPair, T> elemDiffs, Dictionary<string, Collection<ElemDiffsContext>> dwgGroups)
        {
            // Handles only the case where every element sits in one drawing; false means nothing
            // was done here.
            if (dwgGroups == null || dwgGroups.Count != 1)
                return false;

            Collection<ElemDiffsContext> ctxs = null;
            // Takes the value of the only entry.
            foreach (var item in dwgGroups)
            {
                ctxs = item.Value;
                break;
            }

            if (ctxs == null || ctxs.Count <= 0)
                return false;

            // Only the first context is processed, even when the drawing holds several elements.
            var ctx = ctxs[0];
            if (typeof(T) != typeof(CompPropToExchange))
                throw new NotSupportedException();

            if (ctx == null || ctx.Handles == null)
                throw new NullReferenceException();

            if (ctx.Handles.Count <= 0)
                throw new ArgumentException();

            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (null == doc)
                throw new NullReferenceException();

            var peerComp = ClientApp.GetComponent(UIntPtr.Zero, ctx.MtIdPair.PeerId);
            if (peerComp == null)
                throw new NullReferenceException();

            T propFlags;
            // A pair with no recorded flags returns false instead of throwing, unlike the null
            // checks above.
            if (!elemDiffs.TryGetValue(ctx.MtIdPair, out propFlags))
                return false;

            // The boxed enum is converted to int and cast back, since the generic T cannot be cast
            // to the flags type directly.
            var compPropsToAccept = (CompPropToExchange)Convert.ToInt32(propFlags);

            var entId = ObjectId.Null;
            var gotEnt = true;
            try
            {
                // GetObjectId throws for an unknown handle; the catch turns that into the same
                // not-found path as an erased or invalid id.
                entId = doc.Database.GetObjectId(false, ctx.Handles[0], 0);
            }
            catch (System.Exception)
            {
                gotEnt = false;
            }

            if (gotEnt && !entId.IsNull && !entId.IsErased && entId.IsValid)
            {
                // Any of catalog number, manufacturer or assembly code marks the accept as a
                // structural change.
                var checkStructure = compPropsToAccept.HasFlag(CompPropToExchange.CatalogNumber)
                    || compPropsToAccept.HasFlag(CompPropToExchange.Manufacturer)
                    || compPropsToAccept.HasFlag(CompPropToExchange.AssemblyCode);

                var editCompData = GetEditComponentData(compPropsToAccept, peerComp);

                // For a paired jack the peer values are moved into the alternate fields before the
                // buffer is built.
                if (IsPairedJackConnector(ctx.MtIdPair.LocalId))
                {
                    UpdatePairedJackEditComponentData(compPropsToAccept, editCompData, peerComp);
                }

                // The buffer and GlobalAccCompData must be in place before SendStringToExecute,
                // because the command runs later and fetches them through the LISP callbacks.
                _acceptSingleCompDiffsCmdBuf = GetResultBufferForSimgleMode(entId, checkStructure, editCompData);
                GlobalAccCompData.Initialize(doc.Name, ctx.Handles[0].ToString(), ctx.MtIdPair.LocalId, ctx.MtIdPair.PeerId);
                doc.SendStringToExecute("\x3\x3(ace_accept_single_component_diffs)\n", false, false, false);
                ClientApp.RegisterEMXCompUpdate();
                return true;
            }
            else
            {
                // A missing entity shows a failure dialog but still returns true, so the
                // single-element case counts as handled.
                ClientApp.ShowAcceptFailDlg();
                return true; //do nothing
            }
        }

        public override void DoAcceptDiffs<T>(ElemDiffsContext ctx, T propFlags)
        {
            if (typeof(T) != typeof(CompPropToExchange))
                throw new NotSupportedException();

            if (ctx == null || ctx.Handles == null)
                throw new NullReferenceException();

            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (null == doc)
                throw new NullReferenceException();

            var peerComp = ClientApp.GetComponent(UIntPtr.Zero, ctx.MtIdPair.PeerId);
            if (peerComp == null)
                throw new NullReferenceException();

            var compPropsToAccept = (CompPropToExchange)Convert.ToInt32(propFlags);

            // Each handle is handled on its own: handles that are not ACE objects are skipped, and
            // any exception is swallowed so the remaining handles are still processed.
            foreach (var handle in ctx.Handles)
            {
                try
                {
                    ObjectId entId = doc.Database.GetObjectId(false, handle, 0);
                    var eType = entId.GetAceObjectType();
                    if (eType == AceMgdUtils.EntityType.None)
                        continue;

                    var checkStructure = compPropsToAccept.HasFlag(CompPropToExchange.CatalogNumber)
                    || compPropsToAccept.HasFlag(CompPropToExchange.Manufacturer)
                    || compPropsToAccept.HasFlag(CompPropToExchange.AssemblyCode);

                    var editCompData = GetEditComponentData(compPropsToAccept, peerComp);

                    // Application.Invoke calls the LISP function named in the first element of the
                    // buffer, passing the rest as its arguments.
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.Invoke(this.GetResultBuffer(entId, checkStructure, editCompData));
                }
                catch (System.Exception)
                {
                }
            }
        }

        private bool IsPairedJackConnector(UIntPtr localId) // one of the element in the pair is always jack symbol. Other is not always a connector. Can be connector or junction box
        {
            // Only the local side of the pair is inspected.
            Component component = ClientApp.GetComponent(localId, UIntPtr.Zero);
            if (component != null && component.IsPairedJackConnector())
                return true;
            else
                return false;
        }

        private void UpdatePairedJackEditComponentData(CompPropToExchange compPropsToAccept, EditComponentData editCompData, Autodesk.Mechatronics.Core.Component peerComp)
        {
            if (editCompData != null && peerComp != null)
            {
                // The peer's catalog number, manufacturer and assembly code go to the first
                // alternate fields, and the primary values copied by GetEditComponentData are set
                // back to null.
                if (compPropsToAccept.HasFlag(CompPropToExchange.CatalogNumber) || compPropsToAccept.HasFlag(CompPropToExchange.Manufacturer)
                   || compPropsToAccept.HasFlag(CompPropToExchange.AssemblyCode))
                {
                    editCompData.AltCatalogNumber1 = peerComp.CatalogNumber;
                    editCompData.AltManufacturer1 = peerComp.Manufacturer;
                    editCompData.AltAssemblyCode1 = peerComp.AssemblyCode;

                    editCompData.CatalogNumber = null;
                    editCompData.Manufacturer = null;
                    editCompData.AssemblyCode = null;
                }
                if (compPropsToAccept.HasFlag(CompPropToExchange.Category))
                {
                    editCompData.AltCategory1 = peerComp.Category;
                    editCompData.Category = null;
                }
            }
        }

        private ResultBuffer GetResultBufferForSimgleMode(ObjectId entId, bool showEditCompDlg, EditComponentData editCompData)
        {
            // No function name is included, because the queued LISP command fetches this buffer
            // itself; the entity id and a renumber flag of 1 lead the list.
            var argsBuf = new ResultBuffer(
                new TypedValue((int)LispDataType.ObjectId, entId),
                new TypedValue((int)LispDataType.Int16, 1) //Re-number flag
                );

            editCompData.AddToResultBuffer(argsBuf);
            return argsBuf;
        }

        private ResultBuffer GetResultBuffer(ObjectId entId, bool showEditCompDlg, EditComponentData editCompData)
        {
            // The function name comes first, then the entity, then 1 when the structure flag is
            // set or nil otherwise.
            var argsBuf = new ResultBuffer(
                new TypedValue((int)LispDataType.Text, "wd_sed_edit_this_component"),
                new TypedValue((int)LispDataType.ObjectId, entId),
                showEditCompDlg ? new TypedValue((int)LispDataType.Int16, 1) : new TypedValue((int)LispDataType.Nil)
                );

            editCompData.AddToResultBuffer(argsBuf);

            // Five nil arguments are appended after the edit data.
            argsBuf.Add(new TypedValue((int)LispDataType.Nil));
            argsBuf.Add(new TypedValue((int)LispDataType.Nil));
            argsBuf.Add(new TypedValue((int)LispDataType.Nil));
            argsBuf.Add(new TypedValue((int)LispDataType.Nil));
            argsBuf.Add(new TypedValue((int)LispDataType.Nil));

            return argsBuf;
        }

        /// <summary>
        /// Copies only the flagged properties from the peer; catalog number, manufacturer and
        /// assembly code are copied together when any one of them is flagged, so
        /// Manufacturer|Descr2 copies those three plus description 2.
        /// </summary>
        private EditComponentData GetEditComponentData(CompPropToExchange compPropsToAccept, Autodesk.Mechatronics.Core.Component peerComp)
        {
            var editCompData = new EditComponentData();
            editCompData.Context = EditComponentData.EditContext.EMXAccept;

            if (compPropsToAccept.HasFlag(CompPropToExchange.CatalogNumber) || compPropsToAccept.HasFlag(CompPropToExchange.Manufacturer)
               || compPropsToAccept.HasFlag(CompPropToExchange.AssemblyCode))
            {
                editCompData.CatalogNumber = peerComp.CatalogNumber;
                editCompData.Manufacturer = peerComp.Manufacturer;
                editCompData.AssemblyCode = peerComp.AssemblyCode;
            }
            if (compPropsToAccept.HasFlag(CompPropToExchange.Category))
            {
                editCompData.Category = peerComp.Category;
            }
            if (compPropsToAccept.HasFlag(CompPropToExchange.Descr1))
            {
                editCompData.Description1 = peerComp.Description1;
            }
            if (compPropsToAccept.HasFlag(CompPropToExchange.Descr2))
            {
                editCompData.Description2 = peerComp.Description2;
            }
            if (compPropsToAccept.HasFlag(CompPropToExchange.Descr3))
            {
                editCompData.Description3 = peerComp.Description3;
            }

            return editCompData;
        }
    }

    internal class AcceptWireDiffsHandler : AcceptDiffsHandler
    {
        private static AcceptWireDiffsHandler _instance;
        private AcceptWireDiffsHandler() { }
        public static AcceptWireDiffsHandler Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AcceptWireDiffsHandler();
                }
                return _instance;
            }
        }

        public override Dictionary<string, Collection<ElemDiffsContext>> GetDwgGroups(ICollection<IdPair> mtIdPairs)
        {
            throw new NotImplementedException();
        }

        public override bool TryAcceptDiffsForSingleElement<T>(Dictionary<IdPair, T> elemDiffs, Dictionary<string, Collection<ElemDiffsContext>> dwgGroups)
        {
            return false;
        }

        public override void DoAcceptDiffs<T>(ElemDiffsContext ctx, T propFlags)
        {
            throw new NotImplementedException();
        }
    }
}
