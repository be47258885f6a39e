/*
 * Low-level helpers for native objects laid out as 32-bit words at fixed byte offsets. Most
 * objects keep a pointer at offset 0 and a separately owned word at offset 4. Teardown follows a
 * small set of patterns: forward to a routine for a related type, pass an embedded member at
 * offset 12 or 16 to its own routine, or hand a nonzero word at offset 4 to clq. Move helpers copy
 * words into the destination and zero the source so that only one object owns a buffer. The
 * response readers copy fields from a native result into a shared managed object, signal a lock,
 * and then tear down the native holder. A 16-bit element buffer (qe/qo) and a byte buffer (cz)
 * keep begin, end and capacity-end words at offsets 0, 4 and 8 and grow through the allocation
 * helpers.
 */
using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// Skips the leading 32-bit word and returns the address of the payload behind it; for self at
    /// 0x1000 the result is 0x1004.
    /// </summary>
    internal static unsafe void* GetNqDataPointer(std.nq* self)
    {
        return (void*)((long)(self) + 4);
    }

    /// <summary>
    /// Only the member embedded at offset 16 is handed to dgk; the first 16 bytes are left as they
    /// are.
    /// </summary>
    internal static unsafe void DestroyNrContents(std.nr* self)
    {
        dgk((garlanix.core.ioc.mw*)((long)(self) + 16));
    }

    /// <summary>
    /// Frees the 8-byte block only when _Dealloc is true. With false, the caller keeps the storage,
    /// which suits an object that lives inside another block.
    /// </summary>
    internal static unsafe void DeleteNsBlock(std.ns* self, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete(self, 8);
        }
    }

    internal static unsafe void* GetNsDataPointer(std.ns* self)
    {
        return (void*)((long)(self) + 4);
    }

    /// <summary>
    /// Frees 16 bytes rather than 8, so the size passed to delete must match the size this type was
    /// allocated with.
    /// </summary>
    internal static unsafe void DeleteNtBlock(std.nt* self, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete(self, 16);
        }
    }

    internal static unsafe void* GetNtDataPointer(std.nt* self)
    {
        return (void*)((long)(self) + 4);
    }

    /// <summary>
    /// Stores target in the first word and _This_arg in the second, which is the reverse of the
    /// parameter order. Each pointer is narrowed to a 32-bit word to fit the 4-byte field layout.
    /// </summary>
    internal static unsafe std.nu* ConstructNuPair(std.nu* self, std.Sender* _This_arg, std.BatteryStatusArgs* target)
    {
        *(int*)(self) = (int)(target);
        *(int*)((long)(self) + 4) = (int)(_This_arg);
        // Returns self so the caller can use the constructed object directly.
        return self;
    }

    /// <summary>
    /// Treats the oe object as an og and reuses dhg, the same teardown that DestroyOgContents
    /// performs, so both types must share a layout.
    /// </summary>
    internal static unsafe void DestroyOeContents(std.oe* self)
    {
        dhg((std.og*)(self));
    }

    internal static unsafe void DestroyOfContents(std.of* self)
    {
        dhh((std.oh*)(self));
    }

    internal static unsafe void DestroyOgContents(std.og* self)
    {
        dhg(self);
    }

    /// <summary>
    /// The word at offset 4 is the separately owned part. It goes to clq only when nonzero, so an
    /// empty or moved-from object makes no call.
    /// </summary>
    internal static unsafe void ReleaseOcBuffer(std.oc* self)
    {
        uint buffer = (uint)(*(int*)((long)(self) + 4));
        if (buffer != 0) clq(buffer);
    }

    internal static unsafe void DestroyOhContents(std.oh* self)
    {
        dhh(self);
    }

    internal static unsafe void ReleaseOkBuffer(std.ok* self)
    {
        uint buffer = (uint)(*(int*)((long)(self) + 4));
        if (buffer != 0) clq(buffer);
    }

    /// <summary>
    /// Passes the feature object embedded at offset 12 to dhu with a second argument of 0.
    /// </summary>
    internal static unsafe void ResetOlFeature(std.ol* self)
    {
        dhu((garlanix.hidppio.feature_2110*)((long)(self) + 12), 0);
    }

    internal static unsafe void DeleteOmBlock(std.om* self, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete(self, 8);
        }
    }

    internal static unsafe void* GetOmDataPointer(std.om* self)
    {
        return (void*)((long)(self) + 4);
    }

    /// <summary>
    /// Hands the member at offset 16 to dip; the same offset-16 pattern appears in the other
    /// container teardowns.
    /// </summary>
    internal static unsafe void DestroyOoContents(std.oo* self)
    {
        dip((garlanix.core.ioc.ob*)((long)(self) + 16));
    }

    internal static unsafe void DeleteOpBlock(std.op* self, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete(self, 8);
        }
    }

    internal static unsafe void* GetOpDataPointer(std.op* self)
    {
        return (void*)((long)(self) + 4);
    }

    internal static unsafe void DestroyOyContents(std.oy* self)
    {
        djc((std.oz*)(self));
    }

    /// <summary>
    /// Has an empty body, so calling it leaves the wheel_mode object unchanged.
    /// </summary>
    internal static unsafe void ResetWheelMode(garlanix.hidppio.feature_2121.wheel_mode* self)
    {
    }

    /// <summary>
    /// Uses the same offset-4 release rule as the other buffer releasers, applied here to the
    /// argument object.
    /// </summary>
    internal static unsafe void ReleaseOtBuffer(std.WheelMovementArgs* self)
    {
        uint buffer = (uint)(*(int*)((long)(self) + 4));
        if (buffer != 0) clq(buffer);
    }

    /// <summary>
    /// Same routine as DestroyOyContents, which casts its oy to oz first.
    /// </summary>
    internal static unsafe void DestroyOzContents(std.oz* self)
    {
        djc(self);
    }

    internal static unsafe void DestroyPeContents(std.pe* self)
    {
        djp((std.ph*)(self));
    }

    internal static unsafe void DestroyPfContents(std.pf* self)
    {
        djq((std.pj*)(self));
    }

    internal static unsafe void DestroyPhContents(std.ph* self)
    {
        djp(self);
    }

    internal static unsafe void ReleasePiBuffer(std.pi* self)
    {
        uint buffer = (uint)(*(int*)((long)(self) + 4));
        if (buffer != 0) clq(buffer);
    }

    internal static unsafe void ReleasePbBuffer(std.pb* self)
    {
        uint buffer = (uint)(*(int*)((long)(self) + 4));
        if (buffer != 0) clq(buffer);
    }

    internal static unsafe void DestroyPjContents(std.pj* self)
    {
        djq(self);
    }

    internal static unsafe void ReleasePnBuffer(std.pn* self)
    {
        uint buffer = (uint)(*(int*)((long)(self) + 4));
        if (buffer != 0) clq(buffer);
    }

    /// <summary>
    /// The embedded feature sits at offset 12, after the leading words, and is released through dkm
    /// with 0.
    /// </summary>
    internal static unsafe void ResetPoFeature(std.po* self)
    {
        dkm((garlanix.hidppio.feature_2121*)((long)(self) + 12), 0);
    }

    /// <summary>
    /// Emitter teardown uses offset 16, not 12, so the two reset kinds must not be swapped.
    /// </summary>
    internal static unsafe void ResetPpEmitter(std.pp* self)
    {
        dkn((garlanix.core.event_emitter.ox*)((long)(self) + 16), 0);
    }

    /// <summary>
    /// Copies both words into self and then zeroes them in _Right. This leaves _Right empty, so the
    /// buffer has one owner and a release on _Right finds a zero word.
    /// </summary>
    internal static unsafe void MoveBufferFromPk(std.eb* self, std.pk* _Right)
    {
        *(int*)(self) = *(int*)(_Right);
        *(int*)((long)(self) + 4) = *(int*)((long)(_Right) + 4);
        *(int*)(_Right) = 0;
        *(int*)((long)(_Right) + 4) = 0;
    }

    internal static unsafe void DeletePqBlock(std.pq* self, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete(self, 8);
        }
    }

    internal static unsafe void* GetPqDataPointer(std.pq* self)
    {
        return (void*)((long)(self) + 4);
    }

    internal static unsafe void DestroyPrContents(std.pr* self)
    {
        dlq((garlanix.core.ioc.ow*)((long)(self) + 16));
    }

    internal static unsafe void DeletePsBlock(std.ps* self, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete(self, 8);
        }
    }

    internal static unsafe void* GetPsDataPointer(std.ps* self)
    {
        return (void*)((long)(self) + 4);
    }

    internal static unsafe void DeletePtBlock16(std.pt* self, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete(self, 16);
        }
    }

    internal static unsafe void* GetPtDataPointer(std.pt* self)
    {
        return (void*)((long)(self) + 4);
    }

    /// <summary>
    /// Same two-word layout as ConstructNuPair: target in the first word, sender in the second.
    /// </summary>
    internal static unsafe std.pu* ConstructPuPair(std.pu* self, std.Sender* _This_arg, std.WheelMovementArgs* target)
    {
        *(int*)(self) = (int)(target);
        *(int*)((long)(self) + 4) = (int)(_This_arg);
        return self;
    }

    /// <summary>
    /// Widens a byte to int, so the result lies in 0..255; 200 gives 200 and is never negative.
    /// </summary>
    internal static int ByteToInt32(byte value)
    {
        return System.Convert.ToInt32(value);
    }

    internal static unsafe void DestroyQeContents(std.qe* self)
    {
        dmi(self);
    }

    /// <summary>
    /// Reinterprets the qj object as the core qn type and tears it down through exq.
    /// </summary>
    internal static unsafe void DestroyQjCore(garlanix.hidppio.n.__l2.qj* self)
    {
        exq((garlanix.core.qn*)(self));
    }

    internal static unsafe void DestroyQrContents(std.qr* self)
    {
        dne((std.qt*)(self));
    }

    internal static unsafe void DestroyQsContents(std.qs* self)
    {
        dng((std.qu*)(self));
    }

    internal static unsafe void DestroyQtContents(std.qt* self)
    {
        dne(self);
    }

    internal static unsafe void ReleaseQpBuffer(std.qp* self)
    {
        uint buffer = (uint)(*(int*)((long)(self) + 4));
        if (buffer != 0) clq(buffer);
    }

    /// <summary>
    /// Copies the three words (begin, end, capacity end) and zeroes the source. The old words in
    /// self are overwritten without being released, so the caller must release self's buffer first.
    /// </summary>
    internal static unsafe std.qe* MoveAssignQe(std.qe* self, std.qe* _Right)
    {
        *(int*)(self) = *(int*)(_Right);
        *(int*)((long)(self) + 4) = *(int*)((long)(_Right) + 4);
        *(int*)((long)(self) + 8) = *(int*)((long)(_Right) + 8);
        *(int*)(_Right) = 0;
        *(int*)((long)(_Right) + 4) = 0;
        *(int*)((long)(_Right) + 8) = 0;
        // Returns self so the caller can chain the assignment.
        return self;
    }

    internal static unsafe void DestroyQuContents(std.qu* self)
    {
        dng(self);
    }

    /// <summary>
    /// Treats the word at offset 0 as an unsigned byte address and adds _Pos. For data 0x2000 and
    /// _Pos 5 the result is 0x2005. The caller must keep _Pos inside the buffer.
    /// </summary>
    internal static unsafe byte* GetCharAtOffset(std.cz* self, uint _Pos)
    {
        long data = *(int*)(self) & 0xffffffffL;
        long offset = (_Pos) & 0xffffffffL;
        return (byte*)((long)(data) + (long)(offset));
    }

    /// <summary>
    /// Unlike the other releasers, this reads the word at offset 0 and passes it to dmi, the
    /// routine that DestroyQeContents also uses.
    /// </summary>
    internal static unsafe void ReleaseQvBuffer(std.qv* self)
    {
        uint buffer = (uint)(*(int*)(self));
        if (buffer != 0) dmi(buffer);
    }

    /// <summary>
    /// Installs a fresh, empty buffer. Begin and end both point to the new block, and capacity end
    /// is begin plus two bytes per element: 10 elements at 0x3000 give words 0x3000, 0x3000 and
    /// 0x3014. The old buffer is not freed here.
    /// </summary>
    internal static unsafe void ReallocateQeBuffer(std.qe* self, uint _Newcapacity)
    {
        ushort* buffer = AllocateQoBuffer((std.qo*)(self), _Newcapacity);
        *(int*)(self) = (int)(buffer);
        *(int*)((long)(self) + 4) = (int)(buffer);
        *(int*)((long)(self) + 8) = (int)((long)(_Newcapacity) * 2 + (long)(buffer));
    }

    /// <summary>
    /// Allocates _Count 16-bit elements and picks the allocator by size. For example, 2048 elements
    /// make 4096 bytes and go to coa, 10 elements make 20 bytes and go to Allocate, and 0 elements
    /// yield null.
    /// </summary>
    internal static unsafe ushort* AllocateQoBuffer(std.qo* self, uint _Count)
    {
        // Counts above int.MaxValue go to clf before the byte count is computed.
        if (_Count > 2147483647)
        {
            clf();
        }
        // This product is 32-bit unsigned. It fits for every count up to 2147483647, since
        // 2147483647 times 2 is 4294967294.
        uint byteCount = (_Count) * (2);
        void* result;
        // Blocks of 4096 bytes or more take the coa path; smaller ones use the general allocator.
        if (byteCount >= 4096)
        {
            result = coa(byteCount);
        }
        else
        {
            void* block;
            // A zero-byte request allocates nothing and yields null, so an empty qe buffer has
            // null begin, end and capacity end.
            if (byteCount != 0)
            {
                block = Allocate(byteCount);
            }
            else
            {
                block = null;
            }
            result = block;
        }
        return (ushort*)(result);
    }

    /// <summary>
    /// Releases the word at offset 4 through clq only when it is nonzero.
    /// </summary>
    internal static unsafe void ReleaseQyBuffer(std.qy* self)
    {
        uint buffer = (uint)(*(int*)((long)(self) + 4));
        if (buffer != 0) clq(buffer);
    }

    /// <summary>
    /// Resets the feature object embedded at offset 12 through dnu with argument 0.
    /// </summary>
    internal static unsafe void ResetQzFeature(std.qz* self)
    {
        dnu((garlanix.hidppio.feature_2201*)((long)(self) + 12), 0);
    }

    internal static unsafe void DeleteRaBlock(std.ra* self, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete(self, 8);
        }
    }

    internal static unsafe void* GetRaDataPointer(std.ra* self)
    {
        return (void*)((long)(self) + 4);
    }

    /// <summary>
    /// Passes the member at offset 16 to dop.
    /// </summary>
    internal static unsafe void DestroyRbContents(std.rb* self)
    {
        dop((garlanix.core.ioc.qk*)((long)(self) + 16));
    }

    internal static unsafe void DeleteRcBlock(std.rc* self, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete(self, 8);
        }
    }

    internal static unsafe void* GetRcDataPointer(std.rc* self)
    {
        return (void*)((long)(self) + 4);
    }

    /// <summary>
    /// Has an empty body, so the color data is left unchanged; the other feature_8070 reset helpers
    /// below are empty too.
    /// </summary>
    internal static unsafe void ResetColorData(garlanix.hidppio.feature_8070.color_data* self)
    {
    }

    internal static unsafe void ResetEffectData(garlanix.hidppio.feature_8070.effect_data* self)
    {
    }

    /// <summary>
    /// Casts sk to su and reuses dqc, the same call DestroySuContents makes.
    /// </summary>
    internal static unsafe void DestroySkContents(std.sk* self)
    {
        dqc((std.su*)(self));
    }

    internal static unsafe void ResetInfo(garlanix.hidppio.feature_8070.info* self)
    {
    }

    internal static unsafe void ResetZoneInfo(garlanix.hidppio.feature_8070.zone_info* self)
    {
    }

    internal static unsafe void ResetZoneEffectInfo(garlanix.hidppio.feature_8070.zone_effect_info* self)
    {
    }

    internal static unsafe void ResetNvConfig(garlanix.hidppio.feature_8070.nv_config* self)
    {
    }

    internal static unsafe void ResetLedBinning(garlanix.hidppio.feature_8070.led_binning* self)
    {
    }

    internal static unsafe void ResetSwControl(garlanix.hidppio.feature_8070.sw_control* self)
    {
    }

    internal static unsafe void ResetEffectSettings(garlanix.hidppio.feature_8070.effect_settings* self)
    {
    }

    internal static unsafe void ReleaseRvBuffer(std.SyncNotificationArgs* self)
    {
        uint buffer = (uint)(*(int*)((long)(self) + 4));
        if (buffer != 0) clq(buffer);
    }

    internal static unsafe void DestroySuContents(std.su* self)
    {
        dqc(self);
    }

    /// <summary>
    /// Current capacity is the capacity-end word minus the begin word, read as unsigned. With begin
    /// 0x1000 and capacity end 0x1010 the capacity is 16, so a request for 12 returns at once and a
    /// request for 20 goes to dqe.
    /// </summary>
    internal static unsafe void ReserveCzCapacity(std.cz* self, uint _Newcapacity)
    {
        long capacity = (*(int*)((long)(self) + 8) - *(int*)(self)) & 0xffffffffL;
        if ((_Newcapacity) <= (uint)(capacity))
        {
            return;
        }
        // Requests above int.MaxValue go to dqd before any reallocation is attempted.
        if (_Newcapacity > 2147483647)
        {
            dqd();
        }
        dqe(self, _Newcapacity);
    }

    /// <summary>
    /// Reinterprets the sb object as the core jb type for evg.
    /// </summary>
    internal static unsafe void FreeSbCore(garlanix.hidppio.k.__l2.sb* self)
    {
        evg((garlanix.core.jb*)(self));
    }

    /// <summary>
    /// Casts sz to tc so that both share dsg.
    /// </summary>
    internal static unsafe void DestroySzContents(std.sz* self)
    {
        dsg((std.tc*)(self));
    }

    internal static unsafe void DestroyTaContents(std.ta* self)
    {
        dsh((std.te*)(self));
    }

    internal static unsafe void DestroyTcContents(std.tc* self)
    {
        dsg(self);
    }

    internal static unsafe void ReleaseTdBuffer(std.td* self)
    {
        uint buffer = (uint)(*(int*)((long)(self) + 4));
        if (buffer != 0) clq(buffer);
    }

    internal static unsafe void ReleaseSwBuffer(std.sw* self)
    {
        uint buffer = (uint)(*(int*)((long)(self) + 4));
        if (buffer != 0) clq(buffer);
    }

    internal static unsafe void DestroyTeContents(std.te* self)
    {
        dsh(self);
    }

    /// <summary>
    /// Proposes capacity plus half of it, i.e. 1.5 times, and never less than _Newsize. With
    /// capacity 16, half is 8 and grown is 24: a request of 20 returns 24 and a request of 30
    /// returns 30.
    /// </summary>
    internal static unsafe uint GrowCapacity(std.cz* self, uint _Newsize)
    {
        long capacity = (*(int*)((long)(self) + 8) - *(int*)(self)) & 0xffffffffL;
        long half = ((uint)(capacity) >> 1) & 0xffffffffL;
        long limit = (2147483647 - (uint)(half)) & 0xffffffffL;
        // Guards the addition. With capacity 2000000000, half is 1000000000 and limit is
        // 1147483647; capacity exceeds limit, so _Newsize is returned unchanged instead of an
        // overflowing sum.
        if ((uint)(capacity) > (uint)(limit))
        {
            return _Newsize;
        }
        long grown = ((uint)(half) + (uint)(capacity)) & 0xffffffffL;
        if ((uint)(grown) >= (_Newsize))
        {
            return (uint)(grown);
        }
        else
        {
            return _Newsize;
        }
    }

    internal static unsafe void ReleaseTiBuffer(std.ti* self)
    {
        uint buffer = (uint)(*(int*)((long)(self) + 4));
        if (buffer != 0) clq(buffer);
    }

    /// <summary>
    /// Resets the feature_8070 object at offset 12 through dtd with 0.
    /// </summary>
    internal static unsafe void ResetTjFeature(std.tj* self)
    {
        dtd((garlanix.hidppio.feature_8070*)((long)(self) + 12), 0);
    }

    /// <summary>
    /// Emitter member at offset 16 is reset through dte with 0.
    /// </summary>
    internal static unsafe void ResetTkEmitter(std.tk* self)
    {
        dte((garlanix.core.event_emitter.sj*)((long)(self) + 16), 0);
    }

    /// <summary>
    /// Same two-word move as MoveBufferFromPk: the words move to self and _Right is left zeroed.
    /// </summary>
    internal static unsafe void MoveBufferFromTf(std.eb* self, std.tf* _Right)
    {
        *(int*)(self) = *(int*)(_Right);
        *(int*)((long)(self) + 4) = *(int*)((long)(_Right) + 4);
        *(int*)(_Right) = 0;
        *(int*)((long)(_Right) + 4) = 0;
    }

    internal static unsafe void DeleteTlBlock(std.tl* self, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete(self, 8);
        }
    }

    internal static unsafe void* GetTlDataPointer(std.tl* self)
    {
        return (void*)((long)(self) + 4);
    }

    /// <summary>
    /// Passes the member at offset 16 to duh.
    /// </summary>
    internal static unsafe void DestroyTmCore(std.tm* self)
    {
        duh((garlanix.core.ioc.si*)((long)(self) + 16));
    }

    internal static unsafe void DeleteTnBlock(std.tn* self, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete(self, 8);
        }
    }

    internal static unsafe void* GetTnDataPointer(std.tn* self)
    {
        return (void*)((long)(self) + 4);
    }

    /// <summary>
    /// 16-byte variant of the conditional delete; the size must match how the object was allocated.
    /// </summary>
    internal static unsafe void DeleteToBlock16(std.to* self, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete(self, 16);
        }
    }

    internal static unsafe void* GetToDataPointer(std.to* self)
    {
        return (void*)((long)(self) + 4);
    }

    /// <summary>
    /// Stores target first and sender second, like the other pair constructors.
    /// </summary>
    internal static unsafe std.tp* ConstructTpPair(std.tp* self, std.Sender* _This_arg, std.SyncNotificationArgs* target)
    {
        *(int*)(self) = (int)(target);
        *(int*)((long)(self) + 4) = (int)(_This_arg);
        return self;
    }

    internal static unsafe void ResetFeature8071EffectData(garlanix.hidppio.feature_8071.effect_data* self)
    {
    }

    /// <summary>
    /// Casts vh to vo and reuses dwy, the same routine DestroyVoContents calls.
    /// </summary>
    internal static unsafe void DestroyVhContents(std.vh* self)
    {
        dwy((std.vo*)(self));
    }

    internal static unsafe void DestroyViContents(std.vi* self)
    {
        dwx((std.vn*)(self));
    }

    /// <summary>
    /// The holder's first word points at the native result, and its status word is at offset 4.
    /// Only a zero status copies fields into the shared managed object; any other status leaves the
    /// managed object as it was. Every path signals m_lock, tears down and frees the holder, and
    /// returns 0.
    /// </summary>
    internal static unsafe byte ReadNvConfigResponse(byte response_code)
    {
        var config = j.NVConfigHandlerClass.m_nvconfig;
        var native = (garlanix.hidppio.feature_8071.nv_config*)(*(int*)(j.NVConfigHandlerClass.m_nvconfig_native));
        int status = *(int*)((long)(native) + 4);
        if (status == 0)
        {
            config.access_mode = garlanix.hidppio.Feature8071.ACCESS_MODE.GET;
            // Enum-typed fields occupy 32-bit words but are narrowed to byte before the cast, so
            // only the low 8 bits reach the managed value.
            config.capability = (garlanix.hidppio.Feature8071.NV_CAPABILITIES)((byte)(*(int*)((long)(native) + 8)));
            config.capability_state = (garlanix.hidppio.Feature8071.NV_CAPABILITY_STATE)((byte)(*(int*)((long)(native) + 12)));
            config.timeout_s = *(byte*)((long)(native) + 16);
            // Copies the 12 reserved bytes starting at offset 17, right after the one-byte timeout
            // at 16, so the fields fill the same 15 bytes as in the other readers.
            config.res_block_1 = new garlanix.hidppio.ByteBuffer((sbyte*)((long)(native) + 17), 12u);
        }
        // The lock is signalled before the holder is torn down, so a waiter is released whether or
        // not the fields were copied.
        j.NVConfigHandlerClass.m_lock.Set();
        dwp(j.NVConfigHandlerClass.m_nvconfig_native);
        // The holder field is read again after dwp, and teardown uses that fresh value.
        var holder = j.NVConfigHandlerClass.m_nvconfig_native;
        if (holder != null)
        {
            uint control = (uint)(*(int*)((long)(holder) + 4));
            if (control != 0) clq(control);
            // The holder is an 8-byte block of two words: the result pointer at 0 and an owned
            // word at 4, which goes to clq when nonzero.
            delete(holder, 8);
        }
        return 0;
    }

    internal static unsafe void ResetNvConfig8071(garlanix.hidppio.feature_8071.nv_config* self)
    {
    }

    /// <summary>
    /// Follows the same copy, signal and teardown sequence as ReadNvConfigResponse, but takes the
    /// status from offset 12.
    /// </summary>
    internal static unsafe byte ReadLedBinInfoResponse(byte response_code)
    {
        var info = j.LedBinInfoHandlerClass.m_led_bin_info;
        var native = (garlanix.hidppio.feature_8071.led_bin_info*)(*(int*)(j.LedBinInfoHandlerClass.m_led_bin_info_native));
        // Offset 12 is also the word copied into access_mode below, so on the copy path
        // access_mode receives 0.
        int status = *(int*)((long)(native) + 12);
        if (status == 0)
        {
            info.rgb_cluster_index = *(byte*)((long)(native) + 4);
            info.led_bin_index = (garlanix.hidppio.Feature8071.LED_BIN_INDEX)((byte)(*(int*)((long)(native) + 8)));
            info.access_mode = (garlanix.hidppio.Feature8071.ACCESS_MODE)((byte)(*(int*)((long)(native) + 12)));
            // Single-byte fields run from offset 16 to 25; the 16-bit values start at the even
            // offset 26.
            info.combination1 = *(byte*)((long)(native) + 16);
            info.combination2 = *(byte*)((long)(native) + 17);
            info.combination3 = *(byte*)((long)(native) + 18);
            info.combination4 = *(byte*)((long)(native) + 19);
            info.combination5 = *(byte*)((long)(native) + 20);
            info.bin_code_1 = *(byte*)((long)(native) + 21);
            info.bin_code_2 = *(byte*)((long)(native) + 22);
            info.cali_factor_r = *(byte*)((long)(native) + 23);
            info.cali_factor_g = *(byte*)((long)(native) + 24);
            info.cali_factor_b = *(byte*)((long)(native) + 25);
            // Eleven 16-bit values at offsets 26 through 46: three intensities, then four cx
            // values, then four cy values.
            info.r_intensity = *(ushort*)((long)(native) + 26);
            info.g_intensity = *(ushort*)((long)(native) + 28);
            info.b_intensity = *(ushort*)((long)(native) + 30);
            info.r_cx = *(ushort*)((long)(native) + 32);
            info.g_cx = *(ushort*)((long)(native) + 34);
            info.b_cx = *(ushort*)((long)(native) + 36);
            info.w_cx = *(ushort*)((long)(native) + 38);
            info.r_cy = *(ushort*)((long)(native) + 40);
            info.g_cy = *(ushort*)((long)(native) + 42);
            info.b_cy = *(ushort*)((long)(native) + 44);
            info.w_cy = *(ushort*)((long)(native) + 46);
        }
        // Signals waiters, then runs dwn and frees the holder, in the same order as the other
        // readers.
        j.LedBinInfoHandlerClass.m_lock.Set();
        dwn(j.LedBinInfoHandlerClass.m_led_bin_info_native);
        var holder = j.LedBinInfoHandlerClass.m_led_bin_info_native;
        if (holder != null)
        {
            uint control = (uint)(*(int*)((long)(holder) + 4));
            if (control != 0) clq(control);
            delete(holder, 8);
        }
        return 0;
    }

    internal static unsafe void ResetLedBinInfo(garlanix.hidppio.feature_8071.led_bin_info* self)
    {
    }

    /// <summary>
    /// Status is at offset 4. The flags are single bytes at offsets 8 and 9, followed by 13
    /// reserved bytes from offset 10.
    /// </summary>
    internal static unsafe byte ReadSwControlResponse(byte response_code)
    {
        var config = j.SWControlConfigHandlerClass.m_sw_control_config;
        var native = (garlanix.hidppio.feature_8071.sw_control_config*)(*(int*)(j.SWControlConfigHandlerClass.m_sw_control_config_native));
        int status = *(int*)((long)(native) + 4);
        if (status == 0)
        {
            // access_mode is set to GET rather than read from the native data.
            config.access_mode = garlanix.hidppio.Feature8071.ACCESS_MODE.GET;
            config.sw_control_flags = *(byte*)((long)(native) + 8);
            config.event_notification_flags = *(byte*)((long)(native) + 9);
            config.res_block_1 = new garlanix.hidppio.ByteBuffer((sbyte*)((long)(native) + 10), 13u);
        }
        j.SWControlConfigHandlerClass.m_lock.Set();
        dwl(j.SWControlConfigHandlerClass.m_sw_control_config_native);
        var holder = j.SWControlConfigHandlerClass.m_sw_control_config_native;
        if (holder != null)
        {
            uint control = (uint)(*(int*)((long)(holder) + 4));
            if (control != 0) clq(control);
            delete(holder, 8);
        }
        return 0;
    }

    internal static unsafe void ResetSwControlConfig(garlanix.hidppio.feature_8071.sw_control_config* self)
    {
    }

    /// <summary>
    /// Three 16-bit values sit at offsets 8, 10 and 12, followed by 9 reserved bytes from offset
    /// 14.
    /// </summary>
    internal static unsafe byte ReadRgbPowerModeConfigResponse(byte response_code)
    {
        var config = j.RGBPowerModeConfigHandlerClass.m_rgb_power_mode_config;
        var native = (garlanix.hidppio.feature_8071.rgb_power_mode_config*)(*(int*)(j.RGBPowerModeConfigHandlerClass.m_rgb_power_mode_config_native));
        int status = *(int*)((long)(native) + 4);
        if (status == 0)
        {
            config.access_mode = garlanix.hidppio.Feature8071.ACCESS_MODE.GET;
            config.rgb_power_mode_flags = *(ushort*)((long)(native) + 8);
            config.rgb_no_act_timeout_to_p_save = *(ushort*)((long)(native) + 10);
            config.rgb_no_act_timeout_to_off = *(ushort*)((long)(native) + 12);
            config.res_block_1 = new garlanix.hidppio.ByteBuffer((sbyte*)((long)(native) + 14), 9u);
        }
        j.RGBPowerModeConfigHandlerClass.m_lock.Set();
        // dwj is the teardown for this holder's contents; the holder itself is freed afterwards.
        dwj(j.RGBPowerModeConfigHandlerClass.m_rgb_power_mode_config_native);
        var holder = j.RGBPowerModeConfigHandlerClass.m_rgb_power_mode_config_native;
        if (holder != null)
        {
            uint control = (uint)(*(int*)((long)(holder) + 4));
            if (control != 0) clq(control);
            delete(holder, 8);
        }
        return 0;
    }

    internal static unsafe void ResetRgbPowerModeConfig(garlanix.hidppio.feature_8071.rgb_power_mode_config* self)
    {
    }

    /// <summary>
    /// The power mode is a 32-bit word at offset 8, narrowed to a byte; 14 reserved bytes follow
    /// from offset 12.
    /// </summary>
    internal static unsafe byte ReadRgbPowerModeResponse(byte response_code)
    {
        var mode = j.RGBPowerModeHandlerClass.m_rgb_power_mode;
        var native = (garlanix.hidppio.feature_8071.rgb_power_mode*)(*(int*)(j.RGBPowerModeHandlerClass.m_rgb_power_mode_native));
        int status = *(int*)((long)(native) + 4);
        if (status == 0)
        {
            mode.access_mode = garlanix.hidppio.Feature8071.ACCESS_MODE.GET;
            mode.power_mode = (garlanix.hidppio.Feature8071.RGBPowerMode.RGB_POWER_MODE)((byte)(*(int*)((long)(native) + 8)));
            mode.res_block_1 = new garlanix.hidppio.ByteBuffer((sbyte*)((long)(native) + 12), 14u);
        }
        j.RGBPowerModeHandlerClass.m_lock.Set();
        dwh(j.RGBPowerModeHandlerClass.m_rgb_power_mode_native);
        var holder = j.RGBPowerModeHandlerClass.m_rgb_power_mode_native;
        if (holder != null)
        {
            uint control = (uint)(*(int*)((long)(holder) + 4));
            if (control != 0) clq(control);
            delete(holder, 8);
        }
        return 0;
    }

    internal static unsafe void ResetRgbPowerMode(garlanix.hidppio.feature_8071.rgb_power_mode* self)
    {
    }

    /// <summary>
    /// Same offset-4 release rule as the other buffer releasers.
    /// </summary>
    internal static unsafe void ReleaseUnBuffer(std.un* self)
    {
        uint buffer = (uint)(*(int*)((long)(self) + 4));
        if (buffer != 0) clq(buffer);
    }

    internal static unsafe void ReleaseUmBuffer(std.um* self)
    {
        uint buffer = (uint)(*(int*)((long)(self) + 4));
        if (buffer != 0) clq(buffer);
    }

    internal static unsafe void ReleaseUwBuffer(std.uw* self)
    {
        uint buffer = (uint)(*(int*)((long)(self) + 4));
        if (buffer != 0) clq(buffer);
    }

    internal static unsafe void ReleaseUvBuffer(std.uv* self)
    {
        uint buffer = (uint)(*(int*)((long)(self) + 4));
        if (buffer != 0) clq(buffer);
    }

    internal static unsafe void ReleaseUuBuffer(std.uu* self)
    {
        uint buffer = (uint)(*(int*)((long)(self) + 4));
        if (buffer != 0) clq(buffer);
    }

    internal static unsafe void ReleaseUtBuffer(std.ut* self)
    {
        uint buffer = (uint)(*(int*)((long)(self) + 4));
        if (buffer != 0) clq(buffer);
    }

    internal static unsafe void ReleaseUsBuffer(std.us* self)
    {
        uint buffer = (uint)(*(int*)((long)(self) + 4));
        if (buffer != 0) clq(buffer);
    }

    internal static unsafe void ReleaseUrBuffer(std.ur* self)
    {
        uint buffer = (uint)(*(int*)((long)(self) + 4));
        if (buffer != 0) clq(buffer);
    }

    internal static unsafe void ReleaseUqBuffer(std.uq* self)
    {
        uint buffer = (uint)(*(int*)((long)(self) + 4));
        if (buffer != 0) clq(buffer);
    }

    internal static unsafe void ReleaseUpBuffer(std.up* self)
    {
        uint buffer = (uint)(*(int*)((long)(self) + 4));
        if (buffer != 0) clq(buffer);
    }

    internal static unsafe void ReleaseUoBuffer(std.uo* self)
    {
        uint buffer = (uint)(*(int*)((long)(self) + 4));
        if (buffer != 0) clq(buffer);
    }

    internal static unsafe void DestroyVnContents(std.vn* self)
    {
        dwx(self);
    }

    internal static unsafe void DestroyVoContents(std.vo* self)
    {
        dwy(self);
    }

    /// <summary>
    /// Casts vv to vz so that it shares dzl with DestroyVzContents.
    /// </summary>
    internal static unsafe void DestroyVvContents(std.vv* self)
    {
        dzl((std.vz*)(self));
    }

    /// <summary>
    /// Casts vw to wm so that it shares dzm.
    /// </summary>
    internal static unsafe void DestroyVwContents(std.vw* self)
    {
        dzm((std.wm*)(self));
    }

    internal static unsafe void DestroyVzContents(std.vz* self)
    {
        dzl(self);
    }

    internal static unsafe void ReleaseWkBuffer(std.wk* self)
    {
        uint buffer = (uint)(*(int*)((long)(self) + 4));
        if (buffer != 0) clq(buffer);
    }

    internal static unsafe void ReleaseWlBuffer(std.wl* self)
    {
        uint buffer = (uint)(*(int*)((long)(self) + 4));
        if (buffer != 0) clq(buffer);
    }

    internal static unsafe void ReleaseVrBuffer(std.vr* self)
    {
        uint buffer = (uint)(*(int*)((long)(self) + 4));
        if (buffer != 0) clq(buffer);
    }

    internal static unsafe void DestroyWmContents(std.wm* self)
    {
        dzm(self);
    }

    /// <summary>
    /// Has an empty body; calling it changes nothing.
    /// </summary>
    internal static unsafe void ResetWa(std.wa* self)
    {
    }

    internal static unsafe void ResetWc(std.wc* self)
    {
    }

    internal static unsafe void ResetWe(std.we* self)
    {
    }

    internal static unsafe void ResetWg(std.wg* self)
    {
    }

    internal static unsafe void ResetWi(std.wi* self)
    {
    }

    internal static unsafe void ReleaseWrBuffer(std.wr* self)
    {
        uint buffer = (uint)(*(int*)((long)(self) + 4));
        if (buffer != 0) clq(buffer);
    }

    /// <summary>
    /// Resets the feature_8071 object at offset 12 through ear with 0.
    /// </summary>
    internal static unsafe void ResetWsFeature(std.ws* self)
    {
        ear((garlanix.hidppio.feature_8071*)((long)(self) + 12), 0);
    }

    /// <summary>
    /// Emitter member at offset 16 goes to eas.
    /// </summary>
    internal static unsafe void ResetWtEmitter(std.wt* self)
    {
        eas((garlanix.core.event_emitter.vg*)((long)(self) + 16), 0);
    }

    /// <summary>
    /// Same offset as ResetWtEmitter, but a different emitter type goes to eat.
    /// </summary>
    internal static unsafe void ResetWuEmitter(std.wu* self)
    {
        eat((garlanix.core.event_emitter.vf*)((long)(self) + 16), 0);
    }

    /// <summary>
    /// Moves the two words into self and zeroes them in _Right so that only self owns them.
    /// </summary>
    internal static unsafe void MoveBufferFromWo(std.eb* self, std.wo* _Right)
    {
        *(int*)(self) = *(int*)(_Right);
        *(int*)((long)(self) + 4) = *(int*)((long)(_Right) + 4);
        *(int*)(_Right) = 0;
        *(int*)((long)(_Right) + 4) = 0;
    }

    internal static unsafe void MoveBufferFromWn(std.eb* self, std.wn* _Right)
    {
        *(int*)(self) = *(int*)(_Right);
        *(int*)((long)(self) + 4) = *(int*)((long)(_Right) + 4);
        *(int*)(_Right) = 0;
        *(int*)((long)(_Right) + 4) = 0;
    }

    internal static unsafe void DeleteWvBlock(std.wv* self, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete(self, 8);
        }
    }

    internal static unsafe void* GetWvDataPointer(std.wv* self)
    {
        return (void*)((long)(self) + 4);
    }

    /// <summary>
    /// Passes the member at offset 16 to ece.
    /// </summary>
    internal static unsafe void DestroyWwCore(std.ww* self)
    {
        ece((garlanix.core.ioc.ve*)((long)(self) + 16));
    }

    internal static unsafe void DeleteWxBlock(std.wx* self, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete(self, 8);
        }
    }

    internal static unsafe void* GetWxDataPointer(std.wx* self)
    {
        return (void*)((long)(self) + 4);
    }

    /// <summary>
    /// Frees 16 bytes when _Dealloc is set and does nothing otherwise.
    /// </summary>
    internal static unsafe void DeleteWyBlock16(std.wy* self, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete(self, 16);
        }
    }

    internal static unsafe void* GetWyDataPointer(std.wy* self)
    {
        return (void*)((long)(self) + 4);
    }

    internal static unsafe void DeleteWzBlock16(std.wz* self, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete(self, 16);
        }
    }

    internal static unsafe void* GetWzDataPointer(std.wz* self)
    {
        return (void*)((long)(self) + 4);
    }

    /// <summary>
    /// Stores the target first and the sender second, like the other pair constructors.
    /// </summary>
    internal static unsafe std.xa* ConstructXaPair(std.xa* self, std.Sender* _This_arg, std.um* target)
    {
        *(int*)(self) = (int)(target);
        *(int*)((long)(self) + 4) = (int)(_This_arg);
        return self;
    }

    internal static unsafe std.xb* ConstructXbPair(std.xb* self, std.Sender* _This_arg, std.un* target)
    {
        *(int*)(self) = (int)(target);
        *(int*)((long)(self) + 4) = (int)(_This_arg);
        return self;
    }

    /// <summary>
    /// Same widening as ByteToInt32: any byte maps to 0..255.
    /// </summary>
    internal static int ByteValueToInt32(byte value)
    {
        return System.Convert.ToInt32(value);
    }

    /// <summary>
    /// Casts yc to yk for eec; DestroyYdContents does the same with yd, yj and eeb.
    /// </summary>
    internal static unsafe void DestroyYcContents(std.yc* self)
    {
        eec((std.yk*)(self));
    }

    internal static unsafe void DestroyYdContents(std.yd* self)
    {
        eeb((std.yj*)(self));
    }

    internal static unsafe void ResetOnboardProfileEntry(garlanix.hidppio.feature_8100.onboard_profile_directory_entry* self)
    {
    }

    internal static unsafe void ResetOnboardMacro(garlanix.hidppio.feature_8100.onboard_macro* self)
    {
    }

    /// <summary>
    /// Converts between the two enum types by narrowing through byte, so only the low 8 bits
    /// survive; 0x102 becomes 2.
    /// </summary>
    internal static garlanix.hidppio.Feature8100.ONBOARD_MODE NormalizeOnboardMode(garlanix.hidppio.feature_8100.ONBOARD_MODE onboard_mode)
    {
        return (garlanix.hidppio.Feature8100.ONBOARD_MODE)((byte)((int)onboard_mode));
    }

    internal static unsafe void ReleaseXpBuffer(std.xp* self)
    {
        uint buffer = (uint)(*(int*)((long)(self) + 4));
        if (buffer != 0) clq(buffer);
    }

    internal static unsafe void ReleaseXoBuffer(std.xo* self)
    {
        uint buffer = (uint)(*(int*)((long)(self) + 4));
        if (buffer != 0) clq(buffer);
    }

    internal static unsafe void ReleaseYiBuffer(std.yi* self)
    {
        uint buffer = (uint)(*(int*)((long)(self) + 4));
        if (buffer != 0) clq(buffer);
    }

    /// <summary>
    /// Offset 4 holds the end pointer and offset 8 the capacity end. If they differ there is room,
    /// and the element is built in place; otherwise eew receives the end position and the value.
    /// </summary>
    internal static unsafe void AppendYi(std.xr* self, std.yi* _Val)
    {
        uint last = (uint)(*(int*)((long)(self) + 4));
        if ((int)(last) != *(int*)((long)(self) + 8))
        {
            EmplaceBackYi(self, _Val);
            return;
        }
        eew(self, last, _Val);
    }

    /// <summary>
    /// Requires spare capacity, which AppendYi checks before calling. The slot at the end pointer
    /// is zeroed and then filled from value. value is zeroed so that ownership moves, and end
    /// advances by one 8-byte element, from 0x4010 to 0x4018 for example.
    /// </summary>
    internal static unsafe void EmplaceBackYi(std.xr* self, std.yi* value)
    {
        var slot = (std.yi*)(*(int*)((long)(self) + 4));
        *(int*)(slot) = 0;
        *(int*)((long)(slot) + 4) = 0;
        *(int*)(slot) = *(int*)(value);
        *(int*)((long)(slot) + 4) = *(int*)((long)(value) + 4);
        *(int*)(value) = 0;
        *(int*)((long)(value) + 4) = 0;
        *(int*)((long)(self) + 4) = *(int*)((long)(self) + 4) + 8;
    }

    /// <summary>
    /// Tears down the vector through edz; AppendYi and EmplaceBackYi rely on the same end and
    /// capacity-end layout.
    /// </summary>
    internal static unsafe void DestroyXrContents(std.xr* self)
    {
        edz(self);
    }
}
