/*
 * Bridges managed code to native map containers and enum flags through raw pointers.
 * ToNativeOccType rebuilds a native occurrence-type flag set from the managed one. A few small
 * helpers retype or forward native pointers. Most of the code is families of map-iterator helpers,
 * one family per iterator type: an InitMapIterator overload copies a node pointer from a container
 * view into the iterator's first 8 bytes, MapIteratorsDiffer compares those 8 bytes,
 * AdvanceMapIterator steps the iterator in place through a helper specific to its type, and
 * DereferenceMapIterator yields the element 32 bytes into the current node. InitMapIterator must
 * run before the other three, since they all read the node pointer it writes.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// Translates flag by flag rather than casting the whole value, so the result does not depend
    /// on the two enums giving their members the same numeric values.
    /// </summary>
    internal static unsafe AceDsOccurrence.Type ToNativeOccType(Autodesk.Electrical.Data.OccType mgdOccType)
    {
        // Starts with no bits set, so a managed value carrying none of the ten tested flags comes
        // out as native zero.
        AceDsOccurrence.Type type = (AceDsOccurrence.Type)0;
        if (mgdOccType.HasFlag(Autodesk.Electrical.Data.OccType.I))
        {
            type |= AceDsOccurrence.Type.I;
        }

        if (mgdOccType.HasFlag(Autodesk.Electrical.Data.OccType.JB))
        {
            type |= AceDsOccurrence.Type.JB;
        }

        if (mgdOccType.HasFlag(Autodesk.Electrical.Data.OccType.O))
        {
            type |= AceDsOccurrence.Type.O;
        }

        if (mgdOccType.HasFlag(Autodesk.Electrical.Data.OccType.T))
        {
            type |= AceDsOccurrence.Type.T;
        }

        if (mgdOccType.HasFlag(Autodesk.Electrical.Data.OccType.P))
        {
            type |= AceDsOccurrence.Type.P;
        }

        // The order of the tests does not matter, because each one only adds a bit and none clears
        // one.
        if (mgdOccType.HasFlag(Autodesk.Electrical.Data.OccType.K))
        {
            type |= AceDsOccurrence.Type.K;
        }

        if (mgdOccType.HasFlag(Autodesk.Electrical.Data.OccType.F))
        {
            type |= AceDsOccurrence.Type.F;
        }

        if (mgdOccType.HasFlag(Autodesk.Electrical.Data.OccType.E))
        {
            type |= AceDsOccurrence.Type.E;
        }

        if (mgdOccType.HasFlag(Autodesk.Electrical.Data.OccType.M))
        {
            type |= AceDsOccurrence.Type.M;
        }

        if (mgdOccType.HasFlag(Autodesk.Electrical.Data.OccType.L))
        {
            type |= AceDsOccurrence.Type.L;
        }

        // Holds exactly the native bits whose managed counterparts were present; no combination is
        // rejected here.
        return type;
    }

    /// <summary>
    /// Passes the properties-table pointer to iei unchanged, only retyped as std.cq*, so the table
    /// must have the layout iei reads at that same address.
    /// </summary>
    internal static unsafe void hlz(AceDsPropertiesTable* h)
    {
        iei((std.cq*)h);
    }

    /// <summary>
    /// Forwards both pointers to gby, retyped as std.ci*, with h first and A_0 second, then returns
    /// h so assignments can be chained.
    /// </summary>
    [SpecialName]
    internal static unsafe std.afd* Assign(std.afd* h, std.afd* A_0)
    {
        gby((std.ci*)h, (std.ci*)A_0);
        return h;
    }

    /// <summary>
    /// Returns the tuple's own address retyped, so the compare operator must sit at offset zero of
    /// the tuple. Nothing is copied, and the result is usable only while the tuple exists.
    /// </summary>
    internal static unsafe AceDsCompareOperator* GetCompareOperator(std.afa* _Tuple)
    {
        return (AceDsCompareOperator*)_Tuple;
    }

    /// <summary>
    /// Reads the _Ptr field of the container view, with aai seen as std.ajv, and writes that node
    /// pointer into the first 8 bytes of the caller-owned iterator i, then returns i for chaining.
    /// The store is a 64-bit write, so the iterator layout expects 8-byte pointers.
    /// </summary>
    internal static unsafe std.afe* InitMapIterator(aai* h, std.afe* i)
    {
        // This cast only reinterprets h. Nothing checks that h really has the std.ajv layout, so
        // passing the wrong container view yields a garbage node pointer.
        std.ajv* j = (std.ajv*)h;
        // Whatever _Ptr holds at this moment is copied. A later change to the container's _Ptr
        // does not reach iterators that were already set up.
        std.aju* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    /// <summary>
    /// Same steps for the aaq view. The std.afg iterator it yields is stepped by iab in the std.afg
    /// AdvanceMapIterator.
    /// </summary>
    internal static unsafe std.afg* InitMapIterator(aaq* h, std.afg* i)
    {
        std.ajx* j = (std.ajx*)h;
        std.ajw* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    /// <summary>
    /// The aaj view yields std.afh. Its compare, step and element helpers come after those for afi
    /// through afl, because the helpers are matched by iterator type, not by where they appear in
    /// the file.
    /// </summary>
    internal static unsafe std.afh* InitMapIterator(aaj* h, std.afh* i)
    {
        std.akh* j = (std.akh*)h;
        std.akg* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.afi* InitMapIterator(aak* h, std.afi* i)
    {
        std.ajz* j = (std.ajz*)h;
        std.ajy* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.afj* InitMapIterator(aal* h, std.afj* i)
    {
        std.akb* j = (std.akb*)h;
        std.aka* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.afk* InitMapIterator(aam* h, std.afk* i)
    {
        std.akd* j = (std.akd*)h;
        std.akc* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.afl* InitMapIterator(aan* h, std.afl* i)
    {
        std.akf* j = (std.akf*)h;
        std.ake* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.afm* InitMapIterator(aao* h, std.afm* i)
    {
        std.akj* j = (std.akj*)h;
        std.aki* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.afn* InitMapIterator(aap* h, std.afn* i)
    {
        std.akl* j = (std.akl*)h;
        std.akk* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    /// <summary>
    /// The aau view yields std.afo, which is stepped by ibh and dereferenced to std.agr.
    /// </summary>
    internal static unsafe std.afo* InitMapIterator(aau* h, std.afo* i)
    {
        std.akn* j = (std.akn*)h;
        std.akm* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.afp* InitMapIterator(aav* h, std.afp* i)
    {
        std.akp* j = (std.akp*)h;
        std.ako* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.afq* InitMapIterator(aar* h, std.afq* i)
    {
        std.akr* j = (std.akr*)h;
        std.akq* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.afr* InitMapIterator(aas* h, std.afr* i)
    {
        std.akt* j = (std.akt*)h;
        std.aks* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    /// <summary>
    /// The aat view yields std.aff, the iterator type whose compare, step and element helpers come
    /// first below.
    /// </summary>
    internal static unsafe std.aff* InitMapIterator(aat* h, std.aff* i)
    {
        std.ajt* j = (std.ajt*)h;
        std.ajs* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.afs* InitMapIterator(aaw* h, std.afs* i)
    {
        std.akv* j = (std.akv*)h;
        std.aku* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.aft* InitMapIterator(aax* h, std.aft* i)
    {
        std.akx* j = (std.akx*)h;
        std.akw* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    /// <summary>
    /// The aay view yields std.agg, outside the afX run of iterator types. It is stepped by icf and
    /// dereferenced to std.agx.
    /// </summary>
    internal static unsafe std.agg* InitMapIterator(aay* h, std.agg* i)
    {
        std.akz* j = (std.akz*)h;
        std.aky* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.afu* InitMapIterator(aaz* h, std.afu* i)
    {
        std.alb* j = (std.alb*)h;
        std.ala* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.afv* InitMapIterator(aba* h, std.afv* i)
    {
        std.ald* j = (std.ald*)h;
        std.alc* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.afw* InitMapIterator(abb* h, std.afw* i)
    {
        std.alf* j = (std.alf*)h;
        std.ale* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.afx* InitMapIterator(abc* h, std.afx* i)
    {
        std.alh* j = (std.alh*)h;
        std.alg* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.afy* InitMapIterator(abd* h, std.afy* i)
    {
        std.alj* j = (std.alj*)h;
        std.ali* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.afz* InitMapIterator(abe* h, std.afz* i)
    {
        std.all* j = (std.all*)h;
        std.alk* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.aga* InitMapIterator(abf* h, std.aga* i)
    {
        std.aln* j = (std.aln*)h;
        std.alm* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.agb* InitMapIterator(abg* h, std.agb* i)
    {
        std.alp* j = (std.alp*)h;
        std.alo* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.agc* InitMapIterator(abh* h, std.agc* i)
    {
        std.alr* j = (std.alr*)h;
        std.alq* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.agd* InitMapIterator(abi* h, std.agd* i)
    {
        std.alt* j = (std.alt*)h;
        std.als* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.age* InitMapIterator(abj* h, std.age* i)
    {
        std.alv* j = (std.alv*)h;
        std.alu* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    /// <summary>
    /// The abk view yields std.agf, which is stepped in place by ieb.
    /// </summary>
    internal static unsafe std.agf* InitMapIterator(abk* h, std.agf* i)
    {
        std.alx* j = (std.alx*)h;
        std.alw* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapIteratorsDiffer(std.aff* h, std.aff* _Right)
    {
        return *(long*)h != *(long*)_Right;
    }

    /// <summary>
    /// The whole step is done by hzt on the iterator's own memory, so the node pointer in its first
    /// 8 bytes changes in place and the caller sees the move. The same h is returned so the call
    /// can be nested.
    /// </summary>
    internal static unsafe std.aff* AdvanceMapIterator(std.aff* h)
    {
        hzt((std.ahm*)h);
        return h;
    }

    /// <summary>
    /// Computes the element address as the node address plus 32 bytes instead of reading a field: a
    /// node at 0x1000 gives an element pointer of 0x1020. Every DereferenceMapIterator overload
    /// here uses the same 32-byte offset, so each node type must store its element at that
    /// position.
    /// </summary>
    internal static unsafe std.agh* DereferenceMapIterator(std.aff* h)
    {
        // The result points into the node itself. It stays valid only while that node remains in
        // its container, and writes through it change the stored element.
        return (std.agh*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapIteratorsDiffer(std.afe* h, std.afe* _Right)
    {
        return *(long*)h != *(long*)_Right;
    }

    /// <summary>
    /// hzx is the step for std.afe. Using another family's step on this iterator would walk it with
    /// a different layout.
    /// </summary>
    internal static unsafe std.afe* AdvanceMapIterator(std.afe* h)
    {
        hzx((std.aho*)h);
        return h;
    }

    /// <summary>
    /// Yields std.agi, the element type of std.afe iterators, 32 bytes past the node.
    /// </summary>
    internal static unsafe std.agi* DereferenceMapIterator(std.afe* h)
    {
        return (std.agi*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapIteratorsDiffer(std.afg* h, std.afg* _Right)
    {
        return *(long*)h != *(long*)_Right;
    }

    /// <summary>
    /// The iterator is advanced in place and the same pointer is returned. Keep iterators obtained
    /// from InitMapIterator(aaq*, std.afg*) separate from other iterator types, because each step
    /// function is tied to its own layout.
    /// </summary>
    internal static unsafe std.afg* AdvanceMapIterator(std.afg* h)
    {
        iab((std.ahq*)h);
        return h;
    }

    /// <summary>
    /// Yields std.agj for iterators built from the aaq view.
    /// </summary>
    internal static unsafe std.agj* DereferenceMapIterator(std.afg* h)
    {
        return (std.agj*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapIteratorsDiffer(std.afi* h, std.afi* _Right)
    {
        return *(long*)h != *(long*)_Right;
    }

    /// <summary>
    /// Steps std.afi, which comes from the aak view, through iaf.
    /// </summary>
    internal static unsafe std.afi* AdvanceMapIterator(std.afi* h)
    {
        iaf((std.ahs*)h);
        return h;
    }

    internal static unsafe std.agk* DereferenceMapIterator(std.afi* h)
    {
        return (std.agk*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapIteratorsDiffer(std.afj* h, std.afj* _Right)
    {
        return *(long*)h != *(long*)_Right;
    }

    /// <summary>
    /// Steps std.afj, which comes from the aal view, through iaj. The pointer value of h is
    /// unchanged.
    /// </summary>
    internal static unsafe std.afj* AdvanceMapIterator(std.afj* h)
    {
        iaj((std.ahu*)h);
        return h;
    }

    internal static unsafe std.agl* DereferenceMapIterator(std.afj* h)
    {
        return (std.agl*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapIteratorsDiffer(std.afk* h, std.afk* _Right)
    {
        return *(long*)h != *(long*)_Right;
    }

    /// <summary>
    /// Steps std.afk, which comes from the aam view, through ian.
    /// </summary>
    internal static unsafe std.afk* AdvanceMapIterator(std.afk* h)
    {
        ian((std.ahw*)h);
        return h;
    }

    internal static unsafe std.agm* DereferenceMapIterator(std.afk* h)
    {
        return (std.agm*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapIteratorsDiffer(std.afl* h, std.afl* _Right)
    {
        return *(long*)h != *(long*)_Right;
    }

    /// <summary>
    /// Steps std.afl, which comes from the aan view, through iar.
    /// </summary>
    internal static unsafe std.afl* AdvanceMapIterator(std.afl* h)
    {
        iar((std.ahy*)h);
        return h;
    }

    internal static unsafe std.agn* DereferenceMapIterator(std.afl* h)
    {
        return (std.agn*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapIteratorsDiffer(std.afh* h, std.afh* _Right)
    {
        return *(long*)h != *(long*)_Right;
    }

    /// <summary>
    /// Steps std.afh, which comes from the aaj view, through iav.
    /// </summary>
    internal static unsafe std.afh* AdvanceMapIterator(std.afh* h)
    {
        iav((std.aia*)h);
        return h;
    }

    internal static unsafe std.ago* DereferenceMapIterator(std.afh* h)
    {
        return (std.ago*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapIteratorsDiffer(std.afm* h, std.afm* _Right)
    {
        return *(long*)h != *(long*)_Right;
    }

    /// <summary>
    /// Steps std.afm, which comes from the aao view, through iaz.
    /// </summary>
    internal static unsafe std.afm* AdvanceMapIterator(std.afm* h)
    {
        iaz((std.aic*)h);
        return h;
    }

    internal static unsafe std.agp* DereferenceMapIterator(std.afm* h)
    {
        return (std.agp*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapIteratorsDiffer(std.afn* h, std.afn* _Right)
    {
        return *(long*)h != *(long*)_Right;
    }

    /// <summary>
    /// Steps std.afn, which comes from the aap view, through ibd.
    /// </summary>
    internal static unsafe std.afn* AdvanceMapIterator(std.afn* h)
    {
        ibd((std.aie*)h);
        return h;
    }

    internal static unsafe std.agq* DereferenceMapIterator(std.afn* h)
    {
        return (std.agq*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapIteratorsDiffer(std.afo* h, std.afo* _Right)
    {
        return *(long*)h != *(long*)_Right;
    }

    internal static unsafe std.afo* AdvanceMapIterator(std.afo* h)
    {
        ibh((std.aig*)h);
        return h;
    }

    internal static unsafe std.agr* DereferenceMapIterator(std.afo* h)
    {
        return (std.agr*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapIteratorsDiffer(std.afp* h, std.afp* _Right)
    {
        return *(long*)h != *(long*)_Right;
    }

    /// <summary>
    /// Steps std.afp, which comes from the aav view, through ibl.
    /// </summary>
    internal static unsafe std.afp* AdvanceMapIterator(std.afp* h)
    {
        ibl((std.aii*)h);
        return h;
    }

    internal static unsafe std.ags* DereferenceMapIterator(std.afp* h)
    {
        return (std.ags*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapIteratorsDiffer(std.afq* h, std.afq* _Right)
    {
        return *(long*)h != *(long*)_Right;
    }

    /// <summary>
    /// Steps std.afq, which comes from the aar view, through ibp.
    /// </summary>
    internal static unsafe std.afq* AdvanceMapIterator(std.afq* h)
    {
        ibp((std.aik*)h);
        return h;
    }

    internal static unsafe std.agt* DereferenceMapIterator(std.afq* h)
    {
        return (std.agt*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapIteratorsDiffer(std.afr* h, std.afr* _Right)
    {
        return *(long*)h != *(long*)_Right;
    }

    /// <summary>
    /// Steps std.afr, which comes from the aas view, through ibt.
    /// </summary>
    internal static unsafe std.afr* AdvanceMapIterator(std.afr* h)
    {
        ibt((std.aim*)h);
        return h;
    }

    internal static unsafe std.agu* DereferenceMapIterator(std.afr* h)
    {
        return (std.agu*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapIteratorsDiffer(std.afs* h, std.afs* _Right)
    {
        return *(long*)h != *(long*)_Right;
    }

    /// <summary>
    /// Steps std.afs, which comes from the aaw view, through ibx.
    /// </summary>
    internal static unsafe std.afs* AdvanceMapIterator(std.afs* h)
    {
        ibx((std.aio*)h);
        return h;
    }

    internal static unsafe std.agv* DereferenceMapIterator(std.afs* h)
    {
        return (std.agv*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapIteratorsDiffer(std.aft* h, std.aft* _Right)
    {
        return *(long*)h != *(long*)_Right;
    }

    /// <summary>
    /// Steps std.aft, which comes from the aax view, through icb.
    /// </summary>
    internal static unsafe std.aft* AdvanceMapIterator(std.aft* h)
    {
        icb((std.aiq*)h);
        return h;
    }

    internal static unsafe std.agw* DereferenceMapIterator(std.aft* h)
    {
        return (std.agw*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapIteratorsDiffer(std.agg* h, std.agg* _Right)
    {
        return *(long*)h != *(long*)_Right;
    }

    internal static unsafe std.agg* AdvanceMapIterator(std.agg* h)
    {
        icf((std.ais*)h);
        return h;
    }

    internal static unsafe std.agx* DereferenceMapIterator(std.agg* h)
    {
        return (std.agx*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapIteratorsDiffer(std.afu* h, std.afu* _Right)
    {
        return *(long*)h != *(long*)_Right;
    }

    /// <summary>
    /// Steps std.afu, which comes from the aaz view, through icj.
    /// </summary>
    internal static unsafe std.afu* AdvanceMapIterator(std.afu* h)
    {
        icj((std.aiu*)h);
        return h;
    }

    internal static unsafe std.agy* DereferenceMapIterator(std.afu* h)
    {
        return (std.agy*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapIteratorsDiffer(std.afv* h, std.afv* _Right)
    {
        return *(long*)h != *(long*)_Right;
    }

    /// <summary>
    /// Steps std.afv, which comes from the aba view, through icn.
    /// </summary>
    internal static unsafe std.afv* AdvanceMapIterator(std.afv* h)
    {
        icn((std.aiw*)h);
        return h;
    }

    internal static unsafe std.agz* DereferenceMapIterator(std.afv* h)
    {
        return (std.agz*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapIteratorsDiffer(std.afw* h, std.afw* _Right)
    {
        return *(long*)h != *(long*)_Right;
    }

    /// <summary>
    /// Steps std.afw, which comes from the abb view, through icr.
    /// </summary>
    internal static unsafe std.afw* AdvanceMapIterator(std.afw* h)
    {
        icr((std.aiy*)h);
        return h;
    }

    internal static unsafe std.aha* DereferenceMapIterator(std.afw* h)
    {
        return (std.aha*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapIteratorsDiffer(std.afx* h, std.afx* _Right)
    {
        return *(long*)h != *(long*)_Right;
    }

    /// <summary>
    /// Steps std.afx, which comes from the abc view, through icv.
    /// </summary>
    internal static unsafe std.afx* AdvanceMapIterator(std.afx* h)
    {
        icv((std.aja*)h);
        return h;
    }

    internal static unsafe std.ahb* DereferenceMapIterator(std.afx* h)
    {
        return (std.ahb*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapIteratorsDiffer(std.afy* h, std.afy* _Right)
    {
        return *(long*)h != *(long*)_Right;
    }

    /// <summary>
    /// Steps std.afy, which comes from the abd view, through icz.
    /// </summary>
    internal static unsafe std.afy* AdvanceMapIterator(std.afy* h)
    {
        icz((std.ajc*)h);
        return h;
    }

    internal static unsafe std.ahc* DereferenceMapIterator(std.afy* h)
    {
        return (std.ahc*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapIteratorsDiffer(std.afz* h, std.afz* _Right)
    {
        return *(long*)h != *(long*)_Right;
    }

    /// <summary>
    /// Steps std.afz, which comes from the abe view, through idd.
    /// </summary>
    internal static unsafe std.afz* AdvanceMapIterator(std.afz* h)
    {
        idd((std.aje*)h);
        return h;
    }

    internal static unsafe std.ahd* DereferenceMapIterator(std.afz* h)
    {
        return (std.ahd*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapIteratorsDiffer(std.aga* h, std.aga* _Right)
    {
        return *(long*)h != *(long*)_Right;
    }

    /// <summary>
    /// Steps std.aga, which comes from the abf view, through idh.
    /// </summary>
    internal static unsafe std.aga* AdvanceMapIterator(std.aga* h)
    {
        idh((std.ajg*)h);
        return h;
    }

    internal static unsafe std.ahe* DereferenceMapIterator(std.aga* h)
    {
        return (std.ahe*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapIteratorsDiffer(std.agb* h, std.agb* _Right)
    {
        return *(long*)h != *(long*)_Right;
    }

    /// <summary>
    /// Steps std.agb, which comes from the abg view, through idl.
    /// </summary>
    internal static unsafe std.agb* AdvanceMapIterator(std.agb* h)
    {
        idl((std.aji*)h);
        return h;
    }

    internal static unsafe std.ahf* DereferenceMapIterator(std.agb* h)
    {
        return (std.ahf*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapIteratorsDiffer(std.agc* h, std.agc* _Right)
    {
        return *(long*)h != *(long*)_Right;
    }

    /// <summary>
    /// Steps std.agc, which comes from the abh view, through idp.
    /// </summary>
    internal static unsafe std.agc* AdvanceMapIterator(std.agc* h)
    {
        idp((std.ajk*)h);
        return h;
    }

    internal static unsafe std.ahg* DereferenceMapIterator(std.agc* h)
    {
        return (std.ahg*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapIteratorsDiffer(std.agd* h, std.agd* _Right)
    {
        return *(long*)h != *(long*)_Right;
    }

    /// <summary>
    /// Steps std.agd, which comes from the abi view, through idt.
    /// </summary>
    internal static unsafe std.agd* AdvanceMapIterator(std.agd* h)
    {
        idt((std.ajm*)h);
        return h;
    }

    internal static unsafe std.ahh* DereferenceMapIterator(std.agd* h)
    {
        return (std.ahh*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapIteratorsDiffer(std.age* h, std.age* _Right)
    {
        return *(long*)h != *(long*)_Right;
    }

    /// <summary>
    /// Steps std.age, which comes from the abj view, through idx.
    /// </summary>
    internal static unsafe std.age* AdvanceMapIterator(std.age* h)
    {
        idx((std.ajo*)h);
        return h;
    }

    /// <summary>
    /// Yields std.ahi, the element type for std.age iterators, at the same 32-byte node offset.
    /// </summary>
    internal static unsafe std.ahi* DereferenceMapIterator(std.age* h)
    {
        return (std.ahi*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapIteratorsDiffer(std.agf* h, std.agf* _Right)
    {
        return *(long*)h != *(long*)_Right;
    }

    /// <summary>
    /// Steps std.agf, which comes from the abk view, through ieb. This helper and InitMapIterator
    /// are the only code here that changes an iterator's stored node.
    /// </summary>
    internal static unsafe std.agf* AdvanceMapIterator(std.agf* h)
    {
        ieb((std.ajq*)h);
        return h;
    }
}
