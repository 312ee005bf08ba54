using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// This builds the native flag set one managed flag at a time, so only the ten flags tested
    /// below can appear in the result. Any other bit in the input is dropped rather than passed
    /// through, and an input with none of these flags gives zero.
    /// </summary>
    internal static unsafe AceDsOccurrence.Type hlt(Autodesk.Electrical.Data.OccType mgdOccType)
    {
        // The result starts at zero so that each matching managed flag adds its own native bit.
        // The order of the tests does not change the outcome.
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

        AceDsOccurrence.Type result = type;
        return result;
    }

    /// <summary>
    /// This hands the table to iei as a different pointer type, so it relies on the two types
    /// sharing a layout. After the call, h should be treated as belonging to iei.
    /// </summary>
    internal static unsafe void hlz(AceDsPropertiesTable* h)
    {
        iei((std.cq*)h);
    }

    /// <summary>
    /// This copies the contents of A_0 into h through gby and returns h, in the manner of an
    /// assignment operator, so calls can be chained. A_0 is not changed by this code.
    /// </summary>
    [SpecialName]
    internal static unsafe std.afd* hmi(std.afd* h, std.afd* A_0)
    {
        gby((std.ci*)h, (std.ci*)A_0);
        return h;
    }

    /// <summary>
    /// This is a reinterpreting cast, not a conversion or copy. The returned pointer aliases _Tuple
    /// and is valid only as long as _Tuple is.
    /// </summary>
    internal static unsafe AceDsCompareOperator* hns(std.afa* _Tuple)
    {
        AceDsCompareOperator* result = (AceDsCompareOperator*)_Tuple;
        return result;
    }

    internal static unsafe std.afe* hnv(aai* h, std.afe* i)
    {
        // The container handle is reinterpreted to read its _Ptr field. The same pattern repeats
        // in each begin-style helper below, each with its own matching pair of types.
        std.ajv* j = (std.ajv*)h;
        std.aju* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.afg* hnx(aaq* h, std.afg* i)
    {
        std.ajx* j = (std.ajx*)h;
        std.ajw* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.afh* hnz(aaj* h, std.afh* i)
    {
        std.akh* j = (std.akh*)h;
        std.akg* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.afi* hob(aak* h, std.afi* i)
    {
        std.ajz* j = (std.ajz*)h;
        std.ajy* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.afj* hod(aal* h, std.afj* i)
    {
        std.akb* j = (std.akb*)h;
        std.aka* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.afk* hof(aam* h, std.afk* i)
    {
        std.akd* j = (std.akd*)h;
        std.akc* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.afl* hoh(aan* h, std.afl* i)
    {
        std.akf* j = (std.akf*)h;
        std.ake* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.afm* hoj(aao* h, std.afm* i)
    {
        std.akj* j = (std.akj*)h;
        std.aki* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.afn* hol(aap* h, std.afn* i)
    {
        std.akl* j = (std.akl*)h;
        std.akk* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.afo* hon(aau* h, std.afo* i)
    {
        std.akn* j = (std.akn*)h;
        std.akm* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.afp* hop(aav* h, std.afp* i)
    {
        std.akp* j = (std.akp*)h;
        std.ako* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.afq* hor(aar* h, std.afq* i)
    {
        std.akr* j = (std.akr*)h;
        std.akq* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.afr* hot(aas* h, std.afr* i)
    {
        std.akt* j = (std.akt*)h;
        std.aks* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.aff* hov(aat* h, std.aff* i)
    {
        std.ajt* j = (std.ajt*)h;
        std.ajs* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.afs* hox(aaw* h, std.afs* i)
    {
        std.akv* j = (std.akv*)h;
        std.aku* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.aft* hoz(aax* h, std.aft* i)
    {
        std.akx* j = (std.akx*)h;
        std.akw* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.agg* hpb(aay* h, std.agg* i)
    {
        std.akz* j = (std.akz*)h;
        std.aky* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.afu* hpd(aaz* h, std.afu* i)
    {
        std.alb* j = (std.alb*)h;
        std.ala* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.afv* hpf(aba* h, std.afv* i)
    {
        std.ald* j = (std.ald*)h;
        std.alc* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.afw* hph(abb* h, std.afw* i)
    {
        std.alf* j = (std.alf*)h;
        std.ale* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.afx* hpj(abc* h, std.afx* i)
    {
        std.alh* j = (std.alh*)h;
        std.alg* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.afy* hpl(abd* h, std.afy* i)
    {
        std.alj* j = (std.alj*)h;
        std.ali* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.afz* hpn(abe* h, std.afz* i)
    {
        std.all* j = (std.all*)h;
        std.alk* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.aga* hpp(abf* h, std.aga* i)
    {
        std.aln* j = (std.aln*)h;
        std.alm* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.agb* hpr(abg* h, std.agb* i)
    {
        std.alp* j = (std.alp*)h;
        std.alo* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.agc* hpt(abh* h, std.agc* i)
    {
        std.alr* j = (std.alr*)h;
        std.alq* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.agd* hpv(abi* h, std.agd* i)
    {
        std.alt* j = (std.alt*)h;
        std.als* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.age* hpx(abj* h, std.age* i)
    {
        std.alv* j = (std.alv*)h;
        std.alu* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    internal static unsafe std.agf* hpz(abk* h, std.agf* i)
    {
        std.alx* j = (std.alx*)h;
        std.alw* value = j->_Ptr;
        *(long*)i = (nint)value;
        return i;
    }

    /// <summary>
    /// The result is marshalled as a single byte, U1, so native callers see 0 or 1 rather than a
    /// 4-byte BOOL.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool hqa(std.aff* h, std.aff* _Right)
    {
        // Two iterators are unequal exactly when the 8-byte node addresses at their start differ.
        // No other iterator state is compared, so two iterators from different containers that
        // hold the same address compare equal.
        return *(long*)h != *(long*)_Right ? ((byte)1 != 0) : ((byte)0 != 0);
    }

    internal static unsafe std.aff* hqb(std.aff* h)
    {
        // This advances the iterator in place through hzt and then returns the same pointer, so
        // the caller's iterator itself is moved. Every advance helper below follows this in-place
        // pattern with its own step function.
        hzt((std.ahm*)h);
        return h;
    }

    /// <summary>
    /// No end check is made here. Calling this on an end iterator gives an address past the last
    /// node, so callers should first compare against end with the matching compare helper.
    /// </summary>
    internal static unsafe std.agh* hqc(std.aff* h)
    {
        // The element is read at a fixed 32-byte offset from the node address held in the
        // iterator's first 8 bytes, so this works only while the node layout keeps its payload at
        // that offset. For example, a node at 0x1000 yields an element address of 0x1020. Every
        // accessor below uses the same offset and has the same dependency.
        return (std.agh*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool hqd(std.afe* h, std.afe* _Right)
    {
        return *(long*)h != *(long*)_Right ? ((byte)1 != 0) : ((byte)0 != 0);
    }

    internal static unsafe std.afe* hqe(std.afe* h)
    {
        hzx((std.aho*)h);
        return h;
    }

    /// <summary>
    /// This accessor has the same offset rule as the one above. The returned pointer stays valid
    /// only while the node it points into exists.
    /// </summary>
    internal static unsafe std.agi* hqf(std.afe* h)
    {
        return (std.agi*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool hqg(std.afg* h, std.afg* _Right)
    {
        return *(long*)h != *(long*)_Right ? ((byte)1 != 0) : ((byte)0 != 0);
    }

    /// <summary>
    /// The iterator is advanced in place and the same pointer is returned. Keep iterators obtained
    /// from hnx separate from other iterator types, because each step function is tied to its own
    /// layout.
    /// </summary>
    internal static unsafe std.afg* hqh(std.afg* h)
    {
        iab((std.ahq*)h);
        return h;
    }

    internal static unsafe std.agj* hqi(std.afg* h)
    {
        return (std.agj*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool hqj(std.afi* h, std.afi* _Right)
    {
        return *(long*)h != *(long*)_Right ? ((byte)1 != 0) : ((byte)0 != 0);
    }

    internal static unsafe std.afi* hqk(std.afi* h)
    {
        iaf((std.ahs*)h);
        return h;
    }

    internal static unsafe std.agk* hql(std.afi* h)
    {
        return (std.agk*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool hqm(std.afj* h, std.afj* _Right)
    {
        return *(long*)h != *(long*)_Right ? ((byte)1 != 0) : ((byte)0 != 0);
    }

    internal static unsafe std.afj* hqn(std.afj* h)
    {
        iaj((std.ahu*)h);
        return h;
    }

    internal static unsafe std.agl* hqo(std.afj* h)
    {
        return (std.agl*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool hqp(std.afk* h, std.afk* _Right)
    {
        return *(long*)h != *(long*)_Right ? ((byte)1 != 0) : ((byte)0 != 0);
    }

    internal static unsafe std.afk* hqq(std.afk* h)
    {
        ian((std.ahw*)h);
        return h;
    }

    internal static unsafe std.agm* hqr(std.afk* h)
    {
        return (std.agm*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool hqs(std.afl* h, std.afl* _Right)
    {
        return *(long*)h != *(long*)_Right ? ((byte)1 != 0) : ((byte)0 != 0);
    }

    internal static unsafe std.afl* hqt(std.afl* h)
    {
        iar((std.ahy*)h);
        return h;
    }

    internal static unsafe std.agn* hqu(std.afl* h)
    {
        return (std.agn*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool hqv(std.afh* h, std.afh* _Right)
    {
        return *(long*)h != *(long*)_Right ? ((byte)1 != 0) : ((byte)0 != 0);
    }

    internal static unsafe std.afh* hqw(std.afh* h)
    {
        iav((std.aia*)h);
        return h;
    }

    internal static unsafe std.ago* hqx(std.afh* h)
    {
        return (std.ago*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool hqy(std.afm* h, std.afm* _Right)
    {
        return *(long*)h != *(long*)_Right ? ((byte)1 != 0) : ((byte)0 != 0);
    }

    internal static unsafe std.afm* hqz(std.afm* h)
    {
        iaz((std.aic*)h);
        return h;
    }

    internal static unsafe std.agp* hra(std.afm* h)
    {
        return (std.agp*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool hrb(std.afn* h, std.afn* _Right)
    {
        return *(long*)h != *(long*)_Right ? ((byte)1 != 0) : ((byte)0 != 0);
    }

    internal static unsafe std.afn* hrc(std.afn* h)
    {
        ibd((std.aie*)h);
        return h;
    }

    internal static unsafe std.agq* hrd(std.afn* h)
    {
        return (std.agq*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool hre(std.afo* h, std.afo* _Right)
    {
        return *(long*)h != *(long*)_Right ? ((byte)1 != 0) : ((byte)0 != 0);
    }

    internal static unsafe std.afo* hrf(std.afo* h)
    {
        ibh((std.aig*)h);
        return h;
    }

    internal static unsafe std.agr* hrg(std.afo* h)
    {
        return (std.agr*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool hrh(std.afp* h, std.afp* _Right)
    {
        return *(long*)h != *(long*)_Right ? ((byte)1 != 0) : ((byte)0 != 0);
    }

    internal static unsafe std.afp* hri(std.afp* h)
    {
        ibl((std.aii*)h);
        return h;
    }

    internal static unsafe std.ags* hrj(std.afp* h)
    {
        return (std.ags*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool hrk(std.afq* h, std.afq* _Right)
    {
        return *(long*)h != *(long*)_Right ? ((byte)1 != 0) : ((byte)0 != 0);
    }

    internal static unsafe std.afq* hrl(std.afq* h)
    {
        ibp((std.aik*)h);
        return h;
    }

    internal static unsafe std.agt* hrm(std.afq* h)
    {
        return (std.agt*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool hrn(std.afr* h, std.afr* _Right)
    {
        return *(long*)h != *(long*)_Right ? ((byte)1 != 0) : ((byte)0 != 0);
    }

    internal static unsafe std.afr* hro(std.afr* h)
    {
        ibt((std.aim*)h);
        return h;
    }

    internal static unsafe std.agu* hrp(std.afr* h)
    {
        return (std.agu*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool hrq(std.afs* h, std.afs* _Right)
    {
        return *(long*)h != *(long*)_Right ? ((byte)1 != 0) : ((byte)0 != 0);
    }

    internal static unsafe std.afs* hrr(std.afs* h)
    {
        ibx((std.aio*)h);
        return h;
    }

    internal static unsafe std.agv* hrs(std.afs* h)
    {
        return (std.agv*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool hrt(std.aft* h, std.aft* _Right)
    {
        return *(long*)h != *(long*)_Right ? ((byte)1 != 0) : ((byte)0 != 0);
    }

    internal static unsafe std.aft* hru(std.aft* h)
    {
        icb((std.aiq*)h);
        return h;
    }

    internal static unsafe std.agw* hrv(std.aft* h)
    {
        return (std.agw*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool hrw(std.agg* h, std.agg* _Right)
    {
        return *(long*)h != *(long*)_Right ? ((byte)1 != 0) : ((byte)0 != 0);
    }

    internal static unsafe std.agg* hrx(std.agg* h)
    {
        icf((std.ais*)h);
        return h;
    }

    internal static unsafe std.agx* hry(std.agg* h)
    {
        return (std.agx*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool hrz(std.afu* h, std.afu* _Right)
    {
        return *(long*)h != *(long*)_Right ? ((byte)1 != 0) : ((byte)0 != 0);
    }

    internal static unsafe std.afu* hsa(std.afu* h)
    {
        icj((std.aiu*)h);
        return h;
    }

    internal static unsafe std.agy* hsb(std.afu* h)
    {
        return (std.agy*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool hsc(std.afv* h, std.afv* _Right)
    {
        return *(long*)h != *(long*)_Right ? ((byte)1 != 0) : ((byte)0 != 0);
    }

    internal static unsafe std.afv* hsd(std.afv* h)
    {
        icn((std.aiw*)h);
        return h;
    }

    internal static unsafe std.agz* hse(std.afv* h)
    {
        return (std.agz*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool hsf(std.afw* h, std.afw* _Right)
    {
        return *(long*)h != *(long*)_Right ? ((byte)1 != 0) : ((byte)0 != 0);
    }

    internal static unsafe std.afw* hsg(std.afw* h)
    {
        icr((std.aiy*)h);
        return h;
    }

    internal static unsafe std.aha* hsh(std.afw* h)
    {
        return (std.aha*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool hsi(std.afx* h, std.afx* _Right)
    {
        return *(long*)h != *(long*)_Right ? ((byte)1 != 0) : ((byte)0 != 0);
    }

    internal static unsafe std.afx* hsj(std.afx* h)
    {
        icv((std.aja*)h);
        return h;
    }

    internal static unsafe std.ahb* hsk(std.afx* h)
    {
        return (std.ahb*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool hsl(std.afy* h, std.afy* _Right)
    {
        return *(long*)h != *(long*)_Right ? ((byte)1 != 0) : ((byte)0 != 0);
    }

    internal static unsafe std.afy* hsm(std.afy* h)
    {
        icz((std.ajc*)h);
        return h;
    }

    internal static unsafe std.ahc* hsn(std.afy* h)
    {
        return (std.ahc*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool hso(std.afz* h, std.afz* _Right)
    {
        return *(long*)h != *(long*)_Right ? ((byte)1 != 0) : ((byte)0 != 0);
    }

    internal static unsafe std.afz* hsp(std.afz* h)
    {
        idd((std.aje*)h);
        return h;
    }

    internal static unsafe std.ahd* hsq(std.afz* h)
    {
        return (std.ahd*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool hsr(std.aga* h, std.aga* _Right)
    {
        return *(long*)h != *(long*)_Right ? ((byte)1 != 0) : ((byte)0 != 0);
    }

    internal static unsafe std.aga* hss(std.aga* h)
    {
        idh((std.ajg*)h);
        return h;
    }

    internal static unsafe std.ahe* hst(std.aga* h)
    {
        return (std.ahe*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool hsu(std.agb* h, std.agb* _Right)
    {
        return *(long*)h != *(long*)_Right ? ((byte)1 != 0) : ((byte)0 != 0);
    }

    internal static unsafe std.agb* hsv(std.agb* h)
    {
        idl((std.aji*)h);
        return h;
    }

    internal static unsafe std.ahf* hsw(std.agb* h)
    {
        return (std.ahf*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool hsx(std.agc* h, std.agc* _Right)
    {
        return *(long*)h != *(long*)_Right ? ((byte)1 != 0) : ((byte)0 != 0);
    }

    internal static unsafe std.agc* hsy(std.agc* h)
    {
        idp((std.ajk*)h);
        return h;
    }

    internal static unsafe std.ahg* hsz(std.agc* h)
    {
        return (std.ahg*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool hta(std.agd* h, std.agd* _Right)
    {
        return *(long*)h != *(long*)_Right ? ((byte)1 != 0) : ((byte)0 != 0);
    }

    internal static unsafe std.agd* htb(std.agd* h)
    {
        idt((std.ajm*)h);
        return h;
    }

    internal static unsafe std.ahh* htc(std.agd* h)
    {
        return (std.ahh*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool htd(std.age* h, std.age* _Right)
    {
        return *(long*)h != *(long*)_Right ? ((byte)1 != 0) : ((byte)0 != 0);
    }

    internal static unsafe std.age* hte(std.age* h)
    {
        idx((std.ajo*)h);
        return h;
    }

    internal static unsafe std.ahi* htf(std.age* h)
    {
        return (std.ahi*)(*(long*)h + 32L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool htg(std.agf* h, std.agf* _Right)
    {
        return *(long*)h != *(long*)_Right ? ((byte)1 != 0) : ((byte)0 != 0);
    }

    /// <summary>
    /// The last advance helper follows the same pattern as the others: it moves h in place through
    /// ieb and returns h.
    /// </summary>
    internal static unsafe std.agf* hth(std.agf* h)
    {
        ieb((std.ajq*)h);
        return h;
    }
}
