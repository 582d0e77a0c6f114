/*
 * Low-level helpers that work on native objects through raw byte offsets, with 4-byte pointers
 * stored and compared as 32-bit ints. The DAO constructors store the database wrapper in their
 * first field and then allocate and bind a record object whose CDatabase pointer comes from that
 * wrapper through exl. Getter and setter pairs read and write fixed offsets in alarm and site
 * transfer records. Circular lists and a string-keyed tree get their nodes from count-checked
 * allocators, which send large requests to eow's 32-byte aligned blocks. Other helpers grow a
 * 4-byte element array, copy memory with bounds checks, import a CryptoAPI key and close a socket
 * handle.
 */
using System.Runtime.InteropServices;

unsafe partial class Module1
{
    /// <summary>
    /// Returns true only when both CryptoAPI calls report success (nonzero); a failure in either
    /// gives false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool emh(EncryptCRA* self, byte* pbKeyBlob, uint dwDataLen)
    {
        // Layout used here: +0 is the provider handle, +24 the key used to unwrap the blob, +32
        // receives the imported key handle, and +48 is the data passed to CryptSetKeyParam.
        byte* raw = (byte*)self;
        uint* keyHandle = (uint*)(raw + 32);
        // The import must run first, because the parameter is set on the handle that this call
        // writes to +32.
        int result = CryptImportKey(*(uint*)raw, pbKeyBlob, dwDataLen, *(uint*)(raw + 24), 0, keyHandle);
        if (result != 0)
        {
            // If only this call fails, the imported key handle stays stored at +32 while false is
            // returned.
            result = CryptSetKeyParam(*keyHandle, 7, raw + 48, 0);
            if (result != 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Closes the socket whose handle is the object's first field, through fpe, which skips the -1
    /// value.
    /// </summary>
    internal static void emm(DavComm* self)
    {
        fpe((DavComm.DavSock*)self);
    }

    internal static PrivateDavLib* emt(PrivateDavLib* self)
    {
        // Marks the handle field as -1, the value that fpe treats as having nothing to close.
        emv((PrivateDavLib.PNet*)self);
        return self;
    }

    internal static PrivateDavLib.PNet* emv(PrivateDavLib.PNet* self)
    {
        *(int*)self = -1;
        return self;
    }

    /// <summary>
    /// emz, enl, epa, eph, fcv and fdr all return the single block held by exv, so their results
    /// compare equal.
    /// </summary>
    internal static CRuntimeClass* emz()
    {
        return exv();
    }

    /// <summary>
    /// Record constructor: clears the int at +4 and caches at +8 the CDatabase pointer read from
    /// the first field of the DavDatabase whose address arrives as an int; epc, epj, enn, fhj, flf
    /// and flt do the same.
    /// </summary>
    internal static CALARMSCRA* enb(CALARMSCRA* self, int db)
    {
        *(int*)((byte*)self + 4) = 0;
        *(CDatabase**)((byte*)self + 8) = exl((DavDatabase*)db);
        return self;
    }

    internal static void eng(CRecordset* self, short nRetCode, void* hstmt)
    {
        void* ptr;
        // A null statement handle falls back to the one stored at +4 of the recordset, so the
        // exception still carries a handle when the caller has none.
        if (hstmt == null)
        {
            ptr = *(void**)((byte*)self + 4);
        }
        else
        {
            ptr = hstmt;
        }
        AfxThrowDBException(nRetCode, *(CDatabase**)((byte*)self + 8), ptr);
    }

    internal static void enh(CObject* self, CDumpContext* dc)
    {
    }

    internal static void eni(CObject* self)
    {
    }

    internal static void enj(CObject* self, CArchive* ar)
    {
    }

    /// <summary>
    /// Passed as the unwind deleter in the DAO constructors, so it frees a record block whose
    /// in-place construction threw.
    /// </summary>
    internal static void enk(void* p)
    {
        delete(p);
    }

    internal static CRuntimeClass* enl()
    {
        return exv();
    }

    internal static CALARMSOPEN* enn(CALARMSOPEN* self, int db)
    {
        *(int*)((byte*)self + 4) = 0;
        *(CDatabase**)((byte*)self + 8) = exl((DavDatabase*)db);
        return self;
    }

    /// <summary>
    /// DAO constructor: stores the database wrapper at +0, then builds a 416-byte record bound to
    /// it and stores the record pointer at +4, or null when the allocation returned null.
    /// </summary>
    internal static CameraCraDAO* enu(CameraCraDAO* self, DavDatabase* db)
    {
        *(DavDatabase**)self = db;
        // The raw block is obtained before construction so that the finally block still has it if
        // epc throws.
        CCAMERASCRA* record = (CCAMERASCRA*)@new(416);
        CCAMERASCRA* ptr;
        bool constructed = false;
        try
        {
            if (record == null)
            {
                ptr = null;
            }
            else
            {
                // The wrapper address is read back from +0 as an int, the form epc takes.
                ptr = epc(record, *(int*)self);
            }
            constructed = true;
        }
        finally
        {
            // constructed is still false only when an exception left the try block, so the block
            // is freed on that path alone and kept on the normal one.
            if (!constructed)
            {
                ___CxxCallUnwindDelDtor((delegate*<void*, void>)(&enk), record);
            }
        }
        *(CCAMERASCRA**)((byte*)self + 4) = ptr;
        return self;
    }

    /// <summary>
    /// Releases the list's head node through eom; other nodes are not walked here.
    /// </summary>
    internal static void eol(std.eq* self)
    {
        eom((std.es*)self);
    }

    internal static void eom(std.es* self)
    {
        delete(*(void**)self, 60);
    }

    /// <summary>
    /// Head and count are zeroed before the sentinel is allocated, and the sentinel pointer then
    /// replaces the zeroed head.
    /// </summary>
    internal static std.es* eon(std.es* self)
    {
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        *(std.er**)self = eoq(self, 0, 0);
        return self;
    }

    /// <summary>
    /// Allocates one 60-byte node; with _Next of 0 both link fields point at the node itself,
    /// giving an empty circular list's sentinel, otherwise they take _Next and _Prev.
    /// </summary>
    internal static std.er* eoq(std.es* self, int _Next, int _Prev)
    {
        std.er* node = eor((std.et*)self, 1);
        *(int*)node = _Next == 0 ? unchecked((int)node) : _Next;
        *(int*)((byte*)node + 4) = _Next == 0 ? unchecked((int)node) : _Prev;
        return node;
    }

    internal static std.er* eor(std.et* self, uint _Count)
    {
        // The 32-bit product can wrap, so the count is checked first: 71582788 is the largest
        // count whose size of 60 times the count still fits in a uint.
        uint size = unchecked(_Count * 60);
        void* ptr;
        if (_Count > 71582788)
        {
            // An oversize count asks eow for uint.MaxValue bytes instead of a wrapped small size.
            ptr = eow(uint.MaxValue);
        }
        else if (size >= 0x1000)
        {
            // Sizes of 4096 bytes or more use the aligned path; 70 nodes make 4200 bytes and go
            // here, while 68 nodes (4080 bytes) go to plain @new.
            ptr = eow(size);
        }
        else if (size == 0)
        {
            // A count of zero yields null without allocating.
            ptr = null;
        }
        else
        {
            ptr = @new(size);
        }
        return (std.er*)ptr;
    }

    /// <summary>
    /// Aligned allocator: over-allocates by 35 bytes, returns a 32-byte aligned address inside the
    /// block and stores the raw block address in the 4 bytes just below it.
    /// </summary>
    internal static void* eow(uint _Bytes)
    {
        uint padded = unchecked(_Bytes + 35);
        uint size;
        // The padded size wrapped past uint.MaxValue, so the largest size is requested instead.
        if (padded <= _Bytes)
        {
            size = uint.MaxValue;
        }
        else
        {
            size = padded;
        }
        uint raw = (uint)@new(size);
        if (raw != 0)
        {
            // Rounding raw + 35 down to a multiple of 32 leaves 4 to 35 bytes in front: raw 0x1004
            // gives 0x1027, which rounds down to 0x1020, and 0x1004 is stored at 0x101C.
            uint aligned = unchecked(raw + 35) & ~31u;
            *(uint*)(aligned - 4) = raw;
            return (void*)aligned;
        }
        // A null allocation ends in the CRT invalid-parameter handler rather than returning a
        // block.
        _invalid_parameter_noinfo_noreturn();
        return null;
    }

    internal static void* eox(uint nSize)
    {
        return @new(nSize);
    }

    internal static CRuntimeClass* epa()
    {
        return exv();
    }

    internal static CCAMERASCRA* epc(CCAMERASCRA* self, int db)
    {
        *(int*)((byte*)self + 4) = 0;
        *(CDatabase**)((byte*)self + 8) = exl((DavDatabase*)db);
        return self;
    }

    internal static CRuntimeClass* eph()
    {
        return exv();
    }

    internal static CCOMMANDLOG* epj(CCOMMANDLOG* self, int db)
    {
        *(int*)((byte*)self + 4) = 0;
        *(CDatabase**)((byte*)self + 8) = exl((DavDatabase*)db);
        return self;
    }

    /// <summary>
    /// Same construct-then-store pattern as enu, with a 340-byte record built by epj.
    /// </summary>
    internal static CommandLogDAO* epo(CommandLogDAO* self, DavDatabase* db)
    {
        *(DavDatabase**)self = db;
        CCOMMANDLOG* record = (CCOMMANDLOG*)@new(340);
        CCOMMANDLOG* ptr;
        bool constructed = false;
        try
        {
            if (record == null)
            {
                ptr = null;
            }
            else
            {
                ptr = epj(record, *(int*)self);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                ___CxxCallUnwindDelDtor((delegate*<void*, void>)(&enk), record);
            }
        }
        *(CCOMMANDLOG**)((byte*)self + 4) = ptr;
        return self;
    }

    internal static void eps(int hr)
    {
        // This one HRESULT becomes a memory exception; every other value, success codes included,
        // reaches AfxThrowOleException.
        if (hr == -2147024882)
        {
            AfxThrowMemoryException();
        }
        AfxThrowOleException(hr);
    }

    /// <summary>
    /// List move-assignment: clears this list, then swaps head pointers and counts, so this list
    /// takes _Right's nodes and _Right keeps this list's emptied sentinel with a count of 0.
    /// </summary>
    internal static std.fd* eqc(std.fd* self, std.fd* _Right)
    {
        // The self-assignment check matters, because clearing first would otherwise destroy the
        // nodes being moved.
        if (self != _Right)
        {
            eqn(self);
            eqj((std.fi*)self, (std.fj*)_Right);
            int head = *(int*)self;
            *(int*)self = *(int*)_Right;
            *(int*)_Right = head;
            int count = *(int*)((byte*)self + 4);
            *(int*)((byte*)self + 4) = *(int*)((byte*)_Right + 4);
            *(int*)((byte*)_Right + 4) = count;
        }
        return self;
    }

    /// <summary>
    /// Same move as eqc, for the list whose nodes are 160 bytes.
    /// </summary>
    internal static std.fa* eqf(std.fa* self, std.fa* _Right)
    {
        if (self != _Right)
        {
            eqo(self);
            eql((std.fl*)self, (std.fm*)_Right);
            int head = *(int*)self;
            *(int*)self = *(int*)_Right;
            *(int*)_Right = head;
            int count = *(int*)((byte*)self + 4);
            *(int*)((byte*)self + 4) = *(int*)((byte*)_Right + 4);
            *(int*)((byte*)_Right + 4) = count;
        }
        return self;
    }

    internal static void eqh(std.ff* self)
    {
        eqk((std.fi*)self);
    }

    internal static void eqi(std.fg* self)
    {
        eqm((std.fl*)self);
    }

    internal static void eqj(std.fi* self, std.fj* _Al)
    {
    }

    internal static void eqk(std.fi* self)
    {
        // Frees only the 168-byte head node referenced by the first field.
        delete(*(void**)self, 168);
    }

    internal static void eql(std.fl* self, std.fm* _Al)
    {
    }

    internal static void eqm(std.fl* self)
    {
        delete(*(void**)self, 160);
    }

    /// <summary>
    /// Clears the list: the sentinel is relinked to itself and the count zeroed before any node is
    /// freed, then the old chain is walked from the first node until it comes back to the sentinel.
    /// </summary>
    internal static void eqn(std.fd* self)
    {
        std.fh* head = *(std.fh**)self;
        std.fh* node = *(std.fh**)head;
        *(std.fh**)head = head;
        *(std.fh**)((byte*)head + 4) = head;
        *(int*)((byte*)self + 4) = 0;
        while (node != head)
        {
            // The next pointer is read before the node is freed, since eqq releases the node's
            // memory.
            std.fh* next = *(std.fh**)node;
            eqq((std.ff*)self, node);
            node = next;
        }
    }

    /// <summary>
    /// Same clearing as eqn, for the 160-byte node list, with eqs freeing each node.
    /// </summary>
    internal static void eqo(std.fa* self)
    {
        std.fk* head = *(std.fk**)self;
        std.fk* node = *(std.fk**)head;
        *(std.fk**)head = head;
        *(std.fk**)((byte*)head + 4) = head;
        *(int*)((byte*)self + 4) = 0;
        while (node != head)
        {
            std.fk* next = *(std.fk**)node;
            eqs((std.fg*)self, node);
            node = next;
        }
    }

    /// <summary>
    /// Zeroes head and count, then installs a freshly allocated self-linked sentinel from eqt.
    /// </summary>
    internal static std.fi* eqp(std.fi* self)
    {
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        *(std.fh**)self = eqt(self, 0, 0);
        return self;
    }

    internal static void eqq(std.ff* self, std.fh* _Pnode)
    {
        // The payload starts at +8, after the two link fields; esd is empty, so only the node
        // memory is released.
        esd((DavAlarmsCRATO*)((byte*)_Pnode + 8));
        delete(_Pnode, 168);
    }

    internal static std.fl* eqr(std.fl* self)
    {
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        *(std.fk**)self = equ(self, 0, 0);
        return self;
    }

    internal static void eqs(std.fg* self, std.fk* _Pnode)
    {
        // The payload at +8 goes through the empty eux; only the 160-byte node is freed.
        eux((DavAlarmsOpenTO*)((byte*)_Pnode + 8));
        delete(_Pnode, 160);
    }

    /// <summary>
    /// Allocates one 168-byte node and self-links it when _Next is 0, as eoq does.
    /// </summary>
    internal static std.fh* eqt(std.fi* self, int _Next, int _Prev)
    {
        std.fh* node = eqv((std.fj*)self, 1);
        *(int*)node = _Next == 0 ? unchecked((int)node) : _Next;
        *(int*)((byte*)node + 4) = _Next == 0 ? unchecked((int)node) : _Prev;
        return node;
    }

    /// <summary>
    /// Same node setup for 160-byte nodes.
    /// </summary>
    internal static std.fk* equ(std.fl* self, int _Next, int _Prev)
    {
        std.fk* node = eqx((std.fm*)self, 1);
        *(int*)node = _Next == 0 ? unchecked((int)node) : _Next;
        *(int*)((byte*)node + 4) = _Next == 0 ? unchecked((int)node) : _Prev;
        return node;
    }

    internal static std.fh* eqv(std.fj* self, uint _Count)
    {
        uint size = unchecked(_Count * 168);
        void* ptr;
        // 25565281 is the largest count whose 168-byte total still fits in a uint.
        if (_Count > 25565281)
        {
            ptr = eow(uint.MaxValue);
        }
        else if (size >= 0x1000)
        {
            ptr = eow(size);
        }
        else if (size == 0)
        {
            ptr = null;
        }
        else
        {
            ptr = @new(size);
        }
        return (std.fh*)ptr;
    }

    internal static std.fk* eqx(std.fm* self, uint _Count)
    {
        uint size = unchecked(_Count * 160);
        void* ptr;
        // 26843545 is the largest count whose 160-byte total still fits in a uint.
        if (_Count > 26843545)
        {
            ptr = eow(uint.MaxValue);
        }
        else if (size >= 0x1000)
        {
            ptr = eow(size);
        }
        else if (size == 0)
        {
            ptr = null;
        }
        else
        {
            ptr = @new(size);
        }
        return (std.fk*)ptr;
    }

    /// <summary>
    /// Same pattern as enu, with a 480-byte record built by enb.
    /// </summary>
    internal static DavAlarmsCRADAO* erb(DavAlarmsCRADAO* self, DavDatabase* db)
    {
        *(DavDatabase**)self = db;
        CALARMSCRA* record = (CALARMSCRA*)@new(480);
        CALARMSCRA* ptr;
        bool constructed = false;
        try
        {
            if (record == null)
            {
                ptr = null;
            }
            else
            {
                ptr = enb(record, *(int*)self);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                ___CxxCallUnwindDelDtor((delegate*<void*, void>)(&enk), record);
            }
        }
        *(CALARMSCRA**)((byte*)self + 4) = ptr;
        return self;
    }

    /// <summary>
    /// Frees the buffer when present; the pointer and the size fields are left unchanged.
    /// </summary>
    internal static void erw(ATL.ge* self)
    {
        void* buffer = *(void**)self;
        if (buffer != null)
        {
            free(buffer);
        }
    }

    /// <summary>
    /// Makes room for nNewSize 4-byte elements, with the buffer at +0, the element count at +4, the
    /// allocated capacity at +8 and the growth step at +12; a size within capacity returns true at
    /// once.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ery(ATL.ge* self, uint nNewSize)
    {
        byte* raw = (byte*)self;
        uint allocated = *(uint*)(raw + 8);
        if (nNewSize > allocated)
        {
            // No buffer yet: the first allocation takes the larger of nNewSize and the growth
            // step.
            if (*(int*)self == 0)
            {
                uint growBy = *(uint*)(raw + 12);
                uint newSize;
                if (growBy <= nNewSize)
                {
                    newSize = nNewSize;
                }
                else
                {
                    newSize = growBy;
                }
                void* buffer = calloc(newSize, 4);
                *(void**)self = buffer;
                if (buffer == null)
                {
                    return false;
                }
                *(uint*)(raw + 8) = newSize;
            }
            else
            {
                uint growBy = *(uint*)(raw + 12);
                // A growth step of 0 means automatic growth by the larger of half the capacity and
                // the shortfall.
                if (growBy == 0)
                {
                    growBy = allocated >> 1;
                    // Capacity 10 growing to 11: half is 5 and the shortfall is 1, so the step is
                    // 5 and the new capacity is 15; growing to 40 gives a shortfall of 30 and a
                    // capacity of 40.
                    uint missing = unchecked(nNewSize - allocated);
                    if (missing > growBy)
                    {
                        growBy = missing;
                    }
                }
                uint grown = unchecked(growBy + allocated);
                uint newSize;
                // The result is never below nNewSize, even when a fixed step is smaller than the
                // shortfall.
                if (nNewSize >= grown)
                {
                    newSize = nNewSize;
                }
                else
                {
                    newSize = grown;
                }
                void* buffer = calloc(newSize, 4);
                // On a failed allocation the old buffer and capacity are kept and false is
                // returned.
                if (buffer == null)
                {
                    return false;
                }
                int count = *(int*)(raw + 4);
                void* old = *(void**)self;
                // Only the live elements (count × 4 bytes) are copied; the source size is also
                // passed as the destination size, so esc's size check passes.
                uint byteCount = unchecked((uint)(count * 4));
                switch (esc(buffer, byteCount, old, byteCount))
                {
                    // Both 0 and 80 are treated as a successful copy; the old buffer is freed and
                    // the new one installed with its capacity.
                    case 0:
                    case 80:
                        free(*(void**)self);
                        *(void**)self = buffer;
                        *(uint*)(raw + 8) = newSize;
                        break;
                    case 12:
                        AfxThrowMemoryException();
                        break;
                    // Any other code, such as esc's 22 or 34 for a null pointer or a short
                    // destination, throws an invalid-argument exception.
                    default:
                        AfxThrowInvalidArgException();
                        break;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Stores the current time as seconds since the Unix epoch in the 64-bit field.
    /// </summary>
    internal static ATL.CTime* esb(ATL.CTime* self)
    {
        *(long*)self = _time64(null);
        return self;
    }

    /// <summary>
    /// Bounds-checked copy: returns 0 on success, or sets errno and returns 22 for a null pointer
    /// or 34 when the destination is smaller than the source.
    /// </summary>
    internal static int esc(void* _Destination, uint _DestinationSize, void* _Source, uint _SourceSize)
    {
        // A zero-length copy succeeds before any pointer check, so null pointers are allowed with
        // size 0.
        if (_SourceSize == 0)
        {
            return 0;
        }
        else if (_Destination == null)
        {
            *_errno() = 22;
            _invalid_parameter_noinfo();
            return 22;
        }
        else if (_Source == null)
        {
            *_errno() = 22;
            _invalid_parameter_noinfo();
            return 22;
        }
        else if (_DestinationSize < _SourceSize)
        {
            *_errno() = 34;
            _invalid_parameter_noinfo();
            return 34;
        }
        else
        {
            // memmove is used, so overlapping source and destination are copied correctly.
            memmove(_Destination, _Source, _SourceSize);
            return 0;
        }
    }

    /// <summary>
    /// Empty, so clearing a list holding these payloads releases node memory only.
    /// </summary>
    internal static void esd(DavAlarmsCRATO* self)
    {
    }

    /// <summary>
    /// The getters and setters below read and write fixed offsets: +0, +12, +16, +20, +28, +56,
    /// +76, +80, +148 and +152 have pairs, while +4, +124, +128 and +136 are write-only here.
    /// </summary>
    internal static int esg(DavAlarmsCRATO* self)
    {
        return *(int*)((byte*)self + 20);
    }

    internal static int esh(DavAlarmsCRATO* self)
    {
        return *(int*)((byte*)self + 76);
    }

    internal static int esi(DavAlarmsCRATO* self)
    {
        return *(int*)((byte*)self + 80);
    }

    internal static int esj(DavAlarmsCRATO* self)
    {
        return *(int*)((byte*)self + 12);
    }

    internal static int esu(DavAlarmsCRATO* self)
    {
        return *(int*)((byte*)self + 28);
    }

    internal static int esw(DavAlarmsCRATO* self)
    {
        return *(int*)((byte*)self + 56);
    }

    internal static int esy(DavAlarmsCRATO* self)
    {
        return *(int*)((byte*)self + 16);
    }

    internal static int esz(DavAlarmsCRATO* self)
    {
        return *(int*)self;
    }

    internal static void eta(DavAlarmsCRATO* self, int value)
    {
        *(int*)((byte*)self + 20) = value;
    }

    /// <summary>
    /// etb and ett both write the int at +0 that esz reads.
    /// </summary>
    internal static void etb(DavAlarmsCRATO* self, int value)
    {
        *(int*)self = value;
    }

    internal static void etc(DavAlarmsCRATO* self, int value)
    {
        *(int*)((byte*)self + 76) = value;
    }

    internal static void etd(DavAlarmsCRATO* self, int value)
    {
        *(int*)((byte*)self + 80) = value;
    }

    internal static void ete(DavAlarmsCRATO* self, int value)
    {
        *(int*)((byte*)self + 12) = value;
    }

    internal static void eto(DavAlarmsCRATO* self, int value)
    {
        *(int*)((byte*)self + 28) = value;
    }

    internal static void etq(DavAlarmsCRATO* self, int value)
    {
        *(int*)((byte*)self + 56) = value;
    }

    internal static void ets(DavAlarmsCRATO* self, int value)
    {
        *(int*)((byte*)self + 16) = value;
    }

    internal static void ett(DavAlarmsCRATO* self, int value)
    {
        *(int*)self = value;
    }

    internal static void etw(DavAlarmsCRATO* self, int value)
    {
        *(int*)((byte*)self + 4) = value;
    }

    internal static void etx(DavAlarmsCRATO* self, int value)
    {
        *(int*)((byte*)self + 124) = value;
    }

    internal static void ety(DavAlarmsCRATO* self, int value)
    {
        *(int*)((byte*)self + 128) = value;
    }

    internal static void eub(DavAlarmsCRATO* self, int value)
    {
        *(int*)((byte*)self + 136) = value;
    }

    internal static int eug(DavAlarmsCRATO* self)
    {
        return *(int*)((byte*)self + 148);
    }

    internal static int euh(DavAlarmsCRATO* self)
    {
        return *(int*)((byte*)self + 152);
    }

    internal static void eui(DavAlarmsCRATO* self, int value)
    {
        *(int*)((byte*)self + 148) = value;
    }

    internal static void euj(DavAlarmsCRATO* self, int value)
    {
        *(int*)((byte*)self + 152) = value;
    }

    /// <summary>
    /// Same pattern as enu, with a 472-byte record built by enn.
    /// </summary>
    internal static DavAlarmsOpenDAO* euk(DavAlarmsOpenDAO* self, DavDatabase* db)
    {
        *(DavDatabase**)self = db;
        CALARMSOPEN* record = (CALARMSOPEN*)@new(472);
        CALARMSOPEN* ptr;
        bool constructed = false;
        try
        {
            if (record == null)
            {
                ptr = null;
            }
            else
            {
                ptr = enn(record, *(int*)self);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                ___CxxCallUnwindDelDtor((delegate*<void*, void>)(&enk), record);
            }
        }
        *(CALARMSOPEN**)((byte*)self + 4) = ptr;
        return self;
    }

    internal static void eux(DavAlarmsOpenTO* self)
    {
    }

    /// <summary>
    /// These accessors use the same offsets as the DavAlarmsCRATO ones up to +80; the later fields
    /// differ (+120, +124, +132, +144 here).
    /// </summary>
    internal static int eva(DavAlarmsOpenTO* self)
    {
        return *(int*)((byte*)self + 20);
    }

    internal static int evb(DavAlarmsOpenTO* self)
    {
        return *(int*)((byte*)self + 76);
    }

    internal static int evc(DavAlarmsOpenTO* self)
    {
        return *(int*)((byte*)self + 80);
    }

    internal static int evd(DavAlarmsOpenTO* self)
    {
        return *(int*)((byte*)self + 12);
    }

    internal static int evn(DavAlarmsOpenTO* self)
    {
        return *(int*)((byte*)self + 28);
    }

    internal static int evq(DavAlarmsOpenTO* self)
    {
        return *(int*)((byte*)self + 56);
    }

    internal static int evs(DavAlarmsOpenTO* self)
    {
        return *(int*)((byte*)self + 16);
    }

    internal static int evt(DavAlarmsOpenTO* self)
    {
        return *(int*)self;
    }

    internal static void evu(DavAlarmsOpenTO* self, int value)
    {
        *(int*)((byte*)self + 20) = value;
    }

    internal static void evv(DavAlarmsOpenTO* self, int value)
    {
        *(int*)((byte*)self + 76) = value;
    }

    internal static void evw(DavAlarmsOpenTO* self, int value)
    {
        *(int*)((byte*)self + 80) = value;
    }

    internal static void evx(DavAlarmsOpenTO* self, int value)
    {
        *(int*)((byte*)self + 12) = value;
    }

    internal static void ewg(DavAlarmsOpenTO* self, int value)
    {
        *(int*)((byte*)self + 28) = value;
    }

    internal static void ewi(DavAlarmsOpenTO* self, int value)
    {
        *(int*)((byte*)self + 56) = value;
    }

    internal static void ewk(DavAlarmsOpenTO* self, int value)
    {
        *(int*)((byte*)self + 16) = value;
    }

    /// <summary>
    /// ewl writes the int at +0 that evt reads.
    /// </summary>
    internal static void ewl(DavAlarmsOpenTO* self, int value)
    {
        *(int*)self = value;
    }

    internal static void ewo(DavAlarmsOpenTO* self, int value)
    {
        *(int*)((byte*)self + 4) = value;
    }

    internal static void ewp(DavAlarmsOpenTO* self, int value)
    {
        *(int*)((byte*)self + 120) = value;
    }

    internal static void ewq(DavAlarmsOpenTO* self, int value)
    {
        *(int*)((byte*)self + 124) = value;
    }

    internal static void ewt(DavAlarmsOpenTO* self, int value)
    {
        *(int*)((byte*)self + 132) = value;
    }

    internal static int ewx(DavAlarmsOpenTO* self)
    {
        return *(int*)((byte*)self + 144);
    }

    internal static void ewy(DavAlarmsOpenTO* self, int value)
    {
        *(int*)((byte*)self + 144) = value;
    }

    /// <summary>
    /// Same pattern as enu, with a 332-byte record built by flf.
    /// </summary>
    internal static DavCounterDAO* exa(DavCounterDAO* self, DavDatabase* db)
    {
        *(DavDatabase**)self = db;
        CCOUNTERS* record = (CCOUNTERS*)@new(332);
        CCOUNTERS* ptr;
        bool constructed = false;
        try
        {
            if (record == null)
            {
                ptr = null;
            }
            else
            {
                ptr = flf(record, *(int*)self);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                ___CxxCallUnwindDelDtor((delegate*<void*, void>)(&enk), record);
            }
        }
        *(CCOUNTERS**)((byte*)self + 4) = ptr;
        return self;
    }

    /// <summary>
    /// Deletes the object referenced by the first field, the connection object that exl returns.
    /// </summary>
    internal static void exi(DavDatabase* self)
    {
        delete(*(void**)self);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool exk(DavDatabase* self)
    {
        // Reads the single byte at +4 as a flag; any nonzero value counts as true.
        return *((byte*)self + 4) != 0;
    }

    internal static CDatabase* exl(DavDatabase* self)
    {
        return *(CDatabase**)self;
    }

    internal static void ext(DavIniFile* self)
    {
        gzd((ATL.br*)self);
    }

    internal static CRuntimeClass* exu()
    {
        return hah();
    }

    /// <summary>
    /// A zeroed 28-byte block, allocated once when the type is initialized and shared by every
    /// caller of exv.
    /// </summary>
    static readonly CRuntimeClass* exvClass = (CRuntimeClass*)calloc(1, 28);

    internal static CRuntimeClass* exv()
    {
        return exvClass;
    }

    /// <summary>
    /// Runs exi's cleanup, and frees the 12-byte wrapper itself only when bit 0 of flags is set;
    /// the pointer is returned in both cases.
    /// </summary>
    internal static void* eya(DavDatabase* self, uint flags)
    {
        exi(self);
        if ((flags & 1) != 0)
        {
            delete(self, 12);
        }
        return self;
    }

    /// <summary>
    /// Same pattern as enu, with a 328-byte record built by flt.
    /// </summary>
    internal static DavSchedulerDAO* eyl(DavSchedulerDAO* self, DavDatabase* db)
    {
        *(DavDatabase**)self = db;
        CSCHEDULER* record = (CSCHEDULER*)@new(328);
        CSCHEDULER* ptr;
        bool constructed = false;
        try
        {
            if (record == null)
            {
                ptr = null;
            }
            else
            {
                ptr = flt(record, *(int*)self);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                ___CxxCallUnwindDelDtor((delegate*<void*, void>)(&enk), record);
            }
        }
        *(CSCHEDULER**)((byte*)self + 4) = ptr;
        return self;
    }

    /// <summary>
    /// Returns the character data of a string object: the text is stored inline at self while the
    /// capacity at +20 is below 16, and through a pointer at +0 from 16 on.
    /// </summary>
    internal static sbyte* eza(std.gp* self)
    {
        sbyte* ptr = (sbyte*)self;
        uint capacity = *(uint*)((byte*)self + 20);
        if (capacity >= 16)
        {
            ptr = *(sbyte**)self;
        }
        return ptr;
    }

    internal static uint eze(std.gp* self)
    {
        return int.MaxValue;
    }

    internal static void ezk(std.gs._Bxty* self)
    {
    }

    internal static void ezl(std.gr* self)
    {
    }

    /// <summary>
    /// Resets to an empty inline string: length 0 at +16, capacity 15 at +20 and a terminating zero
    /// in the first byte.
    /// </summary>
    internal static void ezm(std.gp* self)
    {
        *(int*)((byte*)self + 16) = 0;
        *(int*)((byte*)self + 20) = 15;
        *(sbyte*)self = 0;
    }

    /// <summary>
    /// Only the database and the flag at +8 are set; the record pointer at +4 is created later by
    /// ezp.
    /// </summary>
    internal static DavSitesDAO* ezn(DavSitesDAO* self, DavDatabase* db)
    {
        *(DavDatabase**)self = db;
        *((sbyte*)self + 8) = 0;
        return self;
    }

    /// <summary>
    /// Creates the 576-byte CSITES record on first use, using the same construct-or-free steps as
    /// enu.
    /// </summary>
    internal static void ezp(DavSitesDAO* self)
    {
        // The flag at +8 is set only after construction succeeds, so a throw leaves it 0 and a
        // later call tries again.
        if (*((byte*)self + 8) == 0)
        {
            CSITES* record = (CSITES*)@new(576);
            CSITES* ptr;
            bool constructed = false;
            try
            {
                if (record == null)
                {
                    ptr = null;
                }
                else
                {
                    ptr = fhj(record, *(int*)self);
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    ___CxxCallUnwindDelDtor((delegate*<void*, void>)(&enk), record);
                }
            }
            *(CSITES**)((byte*)self + 4) = ptr;
            *((sbyte*)self + 8) = 1;
        }
    }

    internal static void fao(std.gy* self)
    {
        fap((std.ha*)self);
    }

    internal static void fap(std.ha* self)
    {
        // Frees only the 120-byte head node referenced by the first field.
        delete(*(void**)self, 120);
    }

    /// <summary>
    /// Same head setup as eon, for the 120-byte node list.
    /// </summary>
    internal static std.ha* faq(std.ha* self)
    {
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        *(std.gz**)self = fat(self, 0, 0);
        return self;
    }

    internal static void fas(std.gy* self, std.gz* _Pnode)
    {
        // faz is empty, so only the node memory is released.
        faz((DavSitesTO*)((byte*)_Pnode + 8));
        delete(_Pnode, 120);
    }

    internal static std.gz* fat(std.ha* self, int _Next, int _Prev)
    {
        std.gz* node = fau((std.hb*)self, 1);
        *(int*)node = _Next == 0 ? unchecked((int)node) : _Next;
        *(int*)((byte*)node + 4) = _Next == 0 ? unchecked((int)node) : _Prev;
        return node;
    }

    internal static std.gz* fau(std.hb* self, uint _Count)
    {
        uint size = unchecked(_Count * 120);
        void* ptr;
        // 35791394 is the largest count whose 120-byte total still fits in a uint.
        if (_Count > 35791394)
        {
            ptr = eow(uint.MaxValue);
        }
        else if (size >= 0x1000)
        {
            ptr = eow(size);
        }
        else if (size == 0)
        {
            ptr = null;
        }
        else
        {
            ptr = @new(size);
        }
        return (std.gz*)ptr;
    }

    internal static void faz(DavSitesTO* self)
    {
    }

    /// <summary>
    /// The field at +108 is 16-bit, unlike the int fields around it.
    /// </summary>
    internal static void fba(DavSitesTO* self, short s)
    {
        *(short*)((byte*)self + 108) = s;
    }

    internal static short fbb(DavSitesTO* self)
    {
        return *(short*)((byte*)self + 108);
    }

    internal static int fbc(DavSitesTO* self)
    {
        return *(int*)self;
    }

    internal static int fbf(DavSitesTO* self)
    {
        return *(int*)((byte*)self + 12);
    }

    internal static int fbh(DavSitesTO* self)
    {
        return *(int*)((byte*)self + 24);
    }

    /// <summary>
    /// The Connected value is stored as a plain int at +28 and cast back on read.
    /// </summary>
    internal static Connected fbj(DavSitesTO* self)
    {
        return (Connected)(*(int*)((byte*)self + 28));
    }

    internal static int fbk(DavSitesTO* self)
    {
        return *(int*)((byte*)self + 36);
    }

    internal static int fbm(DavSitesTO* self)
    {
        return *(int*)((byte*)self + 44);
    }

    internal static int fbp(DavSitesTO* self)
    {
        return *(int*)((byte*)self + 56);
    }

    internal static int fbr(DavSitesTO* self)
    {
        return *(int*)((byte*)self + 68);
    }

    internal static int fbu(DavSitesTO* self)
    {
        return *(int*)((byte*)self + 84);
    }

    internal static void fbw(DavSitesTO* self, int value)
    {
        *(int*)self = value;
    }

    internal static void fbz(DavSitesTO* self, int value)
    {
        *(int*)((byte*)self + 12) = value;
    }

    internal static void fcb(DavSitesTO* self, int value)
    {
        *(int*)((byte*)self + 24) = value;
    }

    internal static void fcd(DavSitesTO* self, Connected n)
    {
        *(int*)((byte*)self + 28) = (int)n;
    }

    internal static void fce(DavSitesTO* self, int value)
    {
        *(int*)((byte*)self + 36) = value;
    }

    internal static void fcg(DavSitesTO* self, int value)
    {
        *(int*)((byte*)self + 44) = value;
    }

    internal static void fcj(DavSitesTO* self, int value)
    {
        *(int*)((byte*)self + 56) = value;
    }

    internal static void fcm(DavSitesTO* self, int n)
    {
        *(int*)((byte*)self + 68) = n;
    }

    internal static void fcp(DavSitesTO* self, int value)
    {
        *(int*)((byte*)self + 84) = value;
    }

    /// <summary>
    /// +92 is write-only among these accessors.
    /// </summary>
    internal static void fcr(DavSitesTO* self, int value)
    {
        *(int*)((byte*)self + 92) = value;
    }

    internal static CRuntimeClass* fcv()
    {
        return exv();
    }

    internal static CRuntimeClass* fdr()
    {
        return exv();
    }

    /// <summary>
    /// Same layout as DavSitesDAO: the database at +0 and a zeroed flag at +8.
    /// </summary>
    internal static MachinesDAO* fdy(MachinesDAO* self, DavDatabase* db)
    {
        *((sbyte*)self + 8) = 0;
        *(DavDatabase**)self = db;
        return self;
    }

    internal static void fev(std.hq* self)
    {
        // Frees the tree's 28-byte head node through ffl; the other nodes are not visited.
        ffl((std.hu*)self, *(std.hv**)self);
    }

    /// <summary>
    /// Move-assignment for the tree: clears this tree, then swaps head pointers and sizes, as eqc
    /// does for lists.
    /// </summary>
    internal static std.hj* fex(std.hj* self, std.hj* _Right)
    {
        if (self != _Right)
        {
            ffa(self);
            fez((std.hq*)self, (std.hu*)_Right);
            int head = *(int*)self;
            *(int*)self = *(int*)_Right;
            *(int*)_Right = head;
            int count = *(int*)((byte*)self + 4);
            *(int*)((byte*)self + 4) = *(int*)((byte*)_Right + 4);
            *(int*)((byte*)_Right + 4) = count;
        }
        return self;
    }

    /// <summary>
    /// Zeroes the head and size fields, then installs the head node built by ffc.
    /// </summary>
    internal static std.hj* fey(std.hj* self, std.ht* _Parg)
    {
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        *(std.hv**)self = ffc((std.hq*)self);
        return self;
    }

    internal static void fez(std.hq* self, std.hu* _Al)
    {
    }

    internal static void ffa(std.hj* self)
    {
        std.hv* head = *(std.hv**)self;
        // The head's +4 field is the root; the whole tree is erased before the head is relinked to
        // itself and the size set to 0.
        ffd(self, *(std.hv**)((byte*)head + 4));
        *(std.hv**)head = head;
        *(std.hv**)((byte*)head + 4) = head;
        *(std.hv**)((byte*)head + 8) = head;
        *(int*)((byte*)self + 4) = 0;
    }

    internal static std.hv* ffc(std.hq* self)
    {
        // The head node points at itself in all three link fields; byte 13 is set to 1 to mark it
        // as the sentinel that ends the searches in ffd and ffu.
        std.hv* head = fff((std.hu*)self, 1);
        *(std.hv**)head = head;
        *(std.hv**)((byte*)head + 4) = head;
        *(std.hv**)((byte*)head + 8) = head;
        *((byte*)head + 12) = 1;
        *((byte*)head + 13) = 1;
        return head;
    }

    /// <summary>
    /// Erases a subtree: the right child at +8 is handled by recursion, and the loop moves to the
    /// left child at +0, so only left descents avoid recursion.
    /// </summary>
    internal static void ffd(std.hj* self, std.hv* _Rootnode)
    {
        std.hv* next = _Rootnode;
        if (*((byte*)_Rootnode + 13) == 0)
        {
            do
            {
                ffd(self, *(std.hv**)((byte*)_Rootnode + 8));
                // The left link is read before the node's string at +16 is freed and the node
                // released.
                next = *(std.hv**)_Rootnode;
                ffm((std.hp*)((byte*)_Rootnode + 16));
                ffl((std.hu*)self, _Rootnode);
                _Rootnode = next;
            }
            while (*((byte*)next + 13) == 0);
        }
    }

    internal static std.hv* fff(std.hu* self, uint _Count)
    {
        uint size = unchecked(_Count * 28);
        void* ptr;
        // 153391689 is the largest count whose 28-byte total still fits in a uint.
        if (_Count > 153391689)
        {
            ptr = eow(uint.MaxValue);
        }
        else if (size >= 0x1000)
        {
            ptr = eow(size);
        }
        else if (size == 0)
        {
            ptr = null;
        }
        else
        {
            ptr = @new(size);
        }
        return (std.hv*)ptr;
    }

    internal static std.hw* ffi(std.hw* self, std.hv* _Pnode, std.hs* _Plist)
    {
        *(std.hv**)self = _Pnode;
        return self;
    }

    internal static void ffl(std.hu* _Al, std.hv* _Ptr)
    {
        delete(_Ptr, 28);
    }

    internal static void ffm(std.hp* self)
    {
        gzd((ATL.br*)self);
    }

    internal static std.ia* ffs(std.hm* self, uint _Count)
    {
        uint size = unchecked(_Count * 24);
        void* ptr;
        // 178956970 is the largest count whose 24-byte total still fits in a uint.
        if (_Count > 178956970)
        {
            ptr = eow(uint.MaxValue);
        }
        else if (size >= 0x1000)
        {
            ptr = eow(size);
        }
        else if (size == 0)
        {
            ptr = null;
        }
        else
        {
            ptr = @new(size);
        }
        return (std.ia*)ptr;
    }

    /// <summary>
    /// Lower-bound search: returns the first node whose key string at +16 is not less than _Keyval,
    /// or the head when none is; with keys "a", "c" and "e", "b" finds "c" and "f" finds the head.
    /// </summary>
    internal static std.ia* ffu(std.hg* self, ATL.br* _Keyval)
    {
        std.ia* candidate = *(std.ia**)self;
        std.ia* node = *(std.ia**)((byte*)candidate + 4);
        if (*((byte*)node + 13) == 0)
        {
            do
            {
                // A smaller node key sends the search right; otherwise the node becomes the
                // candidate and the search goes left for a smaller match.
                if (gyu((ATL.br*)((byte*)node + 16), gyx((ATL.bs*)_Keyval)) < 0)
                {
                    node = *(std.ia**)((byte*)node + 8);
                }
                else
                {
                    candidate = node;
                    node = *(std.ia**)node;
                }
            }
            while (*((byte*)node + 13) == 0);
        }
        return candidate;
    }

    internal static CSITES* fhj(CSITES* self, int db)
    {
        *(int*)((byte*)self + 4) = 0;
        *(CDatabase**)((byte*)self + 8) = exl((DavDatabase*)db);
        return self;
    }

    internal static CCOUNTERS* flf(CCOUNTERS* self, int db)
    {
        *(int*)((byte*)self + 4) = 0;
        *(CDatabase**)((byte*)self + 8) = exl((DavDatabase*)db);
        return self;
    }

    internal static CSCHEDULER* flt(CSCHEDULER* self, int db)
    {
        *(int*)((byte*)self + 4) = 0;
        *(CDatabase**)((byte*)self + 8) = exl((DavDatabase*)db);
        return self;
    }

    internal static void fpe(DavComm.DavSock* self)
    {
        // -1 marks a closed or unset handle, so closesocket runs only for a real one; the field is
        // not reset afterwards.
        if (*(int*)self != -1)
        {
            closesocket(*(uint*)self);
        }
    }

    internal static int gyu(ATL.br* self, sbyte* psz)
    {
        // Compares the stored C string with psz by strcmp, so the ordering is byte-wise and
        // case-sensitive.
        return strcmp(*(sbyte**)self, psz);
    }

    internal static sbyte* gyx(ATL.bs* self)
    {
        return *(sbyte**)self;
    }

    internal static void gzd(ATL.br* self)
    {
        // Frees the block referenced by the first field without clearing the pointer.
        free(*(void**)self);
    }

    /// <summary>
    /// A second zeroed 28-byte block, separate from exvClass, returned by hah and exu.
    /// </summary>
    static readonly CRuntimeClass* hahClass = (CRuntimeClass*)calloc(1, 28);

    internal static CRuntimeClass* hah()
    {
        return hahClass;
    }
}
