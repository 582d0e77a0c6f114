/*
 * Tests Module1 routines with xUnit by building their native inputs by hand. Pointers are written
 * into int slots and offsets are counted in 4-byte steps, so every fact assumes a 32-bit process.
 * Helpers build a database block, check the record an initializer leaves, link nodes into a list,
 * build tree nodes that own a copy of their key, and compare slots after a move-assignment. Each
 * fact lays out stack or calloc memory the way a routine reads it, calls the routine, and asserts
 * on the slots it changed.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

public unsafe class ModuleTests
{
    [DllImport("libc")]
    static extern int dup(int fd);

    [DllImport("libc")]
    static extern int fcntl(int fd, int cmd);

    /// <summary>
    /// Same layout as the example: byte 4 set to 1 is what makes exk report true in the last fact.
    /// </summary>
    static DavDatabase* OpenDatabase()
    {
        byte* db = (byte*)Module1.calloc(1, 12);
        *(int*)db = (int)Module1.@new(4);
        db[4] = 1;
        return (DavDatabase*)db;
    }

    /// <summary>
    /// The last fact shows exl returns the pointer at offset 0 of the database, so int 2 of a fresh
    /// record must hold that allocation pointer, and int 1 must be 0.
    /// </summary>
    static void AssertRecord(int* dao, DavDatabase* db)
    {
        Assert.Equal((int)db, dao[0]);
        int* record = (int*)dao[1];
        Assert.Equal(0, record[1]);
        Assert.Equal((int)Module1.exl(db), record[2]);
    }

    // Links a node made by a head-node maker with (head, last) into the list before its head.
    static void Append(int* list, int node)
    {
        // The node's slots 0 and 1 already hold its next (head) and previous (old last); these two
        // writes point the old last's next and the head's previous back at the node, and the count
        // in list slot 1 must follow or AssertMoved's count check fails.
        int* links = (int*)node;
        ((int*)links[1])[0] = node;
        ((int*)links[0])[1] = node;
        list[1]++;
    }

    // After a move-assignment, self holds right's former head and count, and right holds self's
    // former head with a count of 0.
    static void AssertMoved(int* self, int* right, int selfHead, int rightHead, int count)
    {
        Assert.Equal(rightHead, self[0]);
        Assert.Equal(count, self[1]);
        Assert.Equal(selfHead, right[0]);
        Assert.Equal(0, right[1]);
    }

    /// <summary>
    /// fff(null, 1) gives storage for one node. Slot 1 takes the parent, slots 0 and 2 start at
    /// head until a caller links children, bytes 12 and 13 are 0 where fey's head has 1, and slot 4
    /// holds a heap copy of the key.
    /// </summary>
    static int TreeNode(sbyte* key, int parent, int head)
    {
        int* node = (int*)Module1.fff(null, 1);
        node[0] = head;
        node[1] = parent;
        node[2] = head;
        ((byte*)node)[12] = 0;
        ((byte*)node)[13] = 0;
        node[4] = (int)Text(key);
        return (int)node;
    }

    /// <summary>
    /// Counts bytes up to the terminator and copies that many into a calloc'd block one byte
    /// longer, so the zeroed last byte ends the copy.
    /// </summary>
    static sbyte* Text(sbyte* s)
    {
        uint length = 0;
        while (s[length] != 0)
        {
            length++;
        }
        sbyte* copy = (sbyte*)Module1.calloc(length + 1, 1);
        Module1.memmove(copy, s, length);
        return copy;
    }

    static sbyte* Ascii(string s)
    {
        // The result is a null-terminated ANSI copy in unmanaged memory, read as sbyte* by Text
        // and the routines.
        return (sbyte*)Marshal.StringToHGlobalAnsi(s);
    }

    [Fact]
    public void ImportsASessionKey()
    {
        byte* cra = stackalloc byte[52];
        *(uint*)cra = 1;
        *(uint*)(cra + 48) = 0x6610;
        byte* blob = stackalloc byte[28];
        blob[0] = 8;
        blob[1] = 2;
        *(uint*)(blob + 4) = 0x6610;
        *(uint*)(blob + 8) = 16;
        Assert.True(Module1.emh((EncryptCRA*)cra, blob, 28));
        // The stub hands out handles counting from 1, so any successful import leaves a nonzero
        // value at offset 32.
        Assert.NotEqual(0u, *(uint*)(cra + 32));

        *(uint*)(cra + 32) = 0;
        // Only byte 0 changes, and a value other than 8 must make emh report failure and leave no
        // handle.
        blob[0] = 6;
        Assert.False(Module1.emh((EncryptCRA*)cra, blob, 28));
        Assert.Equal(0u, *(uint*)(cra + 32));
    }

    [Fact]
    public void OpensEachTablesDataAccessObject()
    {
        DavDatabase* db = OpenDatabase();
        int* dao = stackalloc int[3];
        Module1.enu((CameraCraDAO*)dao, db);
        AssertRecord(dao, db);
        Module1.epo((CommandLogDAO*)dao, db);
        AssertRecord(dao, db);
        Module1.erb((DavAlarmsCRADAO*)dao, db);
        AssertRecord(dao, db);
        Module1.euk((DavAlarmsOpenDAO*)dao, db);
        AssertRecord(dao, db);
        Module1.exa((DavCounterDAO*)dao, db);
        AssertRecord(dao, db);
        Module1.eyl((DavSchedulerDAO*)dao, db);
        AssertRecord(dao, db);

        // Slot 2 is set to -1 first, so the byte-8 check proves ezn wrote the 0 rather than
        // finding it.
        dao[2] = -1;
        Module1.ezn((DavSitesDAO*)dao, db);
        Assert.Equal(0, ((byte*)dao)[8]);
        Module1.ezp((DavSitesDAO*)dao);
        AssertRecord(dao, db);
        // A second ezp must keep the record already in slot 1 rather than make a new one.
        int record = dao[1];
        Module1.ezp((DavSitesDAO*)dao);
        Assert.Equal(record, dao[1]);

        dao[2] = -1;
        Module1.fdy((MachinesDAO*)dao, db);
        Assert.Equal((int)db, dao[0]);
        Assert.Equal(0, ((byte*)dao)[8]);
    }

    [Fact]
    public void ARecordConstructorThatThrowsLeavesTheDataAccessObjectUnset()
    {
        int* dao = stackalloc int[3];
        // Slot 1 gets a marker, so the check after the throw shows that enu, given a null
        // database, fails before storing any record.
        dao[1] = 7;
        Assert.Throws<NullReferenceException>(() => Module1.enu((CameraCraDAO*)dao, null));
        Assert.Equal(7, dao[1]);
        // ezn accepts the null database; the throw comes only from ezp, and byte 8 is still 0
        // afterwards.
        Module1.ezn((DavSitesDAO*)dao, null);
        Assert.Throws<NullReferenceException>(() => Module1.ezp((DavSitesDAO*)dao));
        Assert.Equal(0, ((byte*)dao)[8]);
    }

    [Fact]
    public void ReportsDatabaseAndOleFailures()
    {
        int* recordset = stackalloc int[3];
        recordset[1] = 0x1234;
        recordset[2] = 0x5678;
        // With a null statement, eng takes the statement from recordset slot 1 and the database
        // from slot 2; a non-null statement such as 0x42 is used as given, and code 100 throws as
        // well.
        CDBException own = Assert.Throws<CDBException>(() => Module1.eng((CRecordset*)recordset, -1, null));
        Assert.Equal(-1, own.m_nRetCode);
        Assert.Equal(0x5678, (int)own.m_pDatabase);
        Assert.Equal(0x1234, (int)own.m_hstmt);
        CDBException given = Assert.Throws<CDBException>(() => Module1.eng((CRecordset*)recordset, 100, (void*)0x42));
        Assert.Equal(0x42, (int)given.m_hstmt);

        // Only this code is expected to become OutOfMemoryException; 0 comes out as a COMException
        // whose HResult is 0.
        Assert.Throws<OutOfMemoryException>(() => Module1.eps(-2147024882));
        Assert.Equal(0, Assert.Throws<COMException>(() => Module1.eps(0)).HResult);
    }

    [Fact]
    public void AllocatesElementStorage()
    {
        // A count of 0 gives null from eor, while eqv and eox return storage for nonzero counts.
        Assert.True(Module1.eor(null, 0) == null);
        Assert.True(Module1.eqv(null, 2) != null);
        Assert.True(Module1.eox(16) != null);

        // For 147 elements fff returns a 32-byte-aligned block whose preceding int holds the raw
        // allocation; the gap of 4 to 35 bytes is that int plus at most 31 bytes of padding, and
        // the raw pointer is what must be freed.
        int block = (int)Module1.fff(null, 147);
        int raw = *(int*)(block - 4);
        Assert.Equal(0, block % 32);
        Assert.InRange(block - raw, 4, 35);
        Module1.free((void*)raw);
    }

    [Fact]
    public void AllocatorsFailPastTheirCountLimit()
    {
        // Each count is past what its allocator accepts, and the test expects an ArgumentException
        // rather than a returned block.
        Assert.Throws<ArgumentException>(() => Module1.eor(null, 71582789));
        Assert.Throws<ArgumentException>(() => Module1.eqv(null, 25565282));
        Assert.Throws<ArgumentException>(() => Module1.eqx(null, 26843546));
        Assert.Throws<ArgumentException>(() => Module1.fau(null, 35791395));
        Assert.Throws<ArgumentException>(() => Module1.fff(null, 153391690));
        Assert.Throws<ArgumentException>(() => Module1.ffs(null, 178956971));
    }

    [Fact]
    public void KeepsListsOfTransferObjects()
    {
        int* self = stackalloc int[2];
        int* right = stackalloc int[2];
        // eqp gives an empty list: slot 0 is a head whose next and previous both point back at it,
        // and slot 1 holds a count of 0.
        Module1.eqp((std.fi*)self);
        Module1.eqp((std.fi*)right);
        int selfHead = self[0];
        Assert.Equal(selfHead, ((int*)selfHead)[0]);
        Assert.Equal(selfHead, ((int*)selfHead)[1]);
        Assert.Equal(0, self[1]);
        // Appending with (head, head) and then (head, last) puts the two nodes in order behind the
        // head, leaving a count of 2.
        Append(self, (int)Module1.eqt((std.fi*)self, selfHead, selfHead));
        Append(self, (int)Module1.eqt((std.fi*)self, selfHead, ((int*)selfHead)[1]));
        int node = (int)Module1.eqt((std.fi*)right, right[0], right[0]);
        Append(right, node);
        // Node data starts 8 bytes in, after the next and previous links.
        DavAlarmsCRATO* alarm = (DavAlarmsCRATO*)(node + 8);
        Module1.eui(alarm, 5);
        Module1.euj(alarm, 6);
        int rightHead = right[0];

        // Assigning a list to itself must return self and keep its 2 nodes.
        Assert.True(Module1.eqc((std.fd*)self, (std.fd*)self) == (std.fd*)self);
        Assert.Equal(2, self[1]);
        Module1.eqc((std.fd*)self, (std.fd*)right);
        AssertMoved(self, right, selfHead, rightHead, 1);
        // The head self held before now sits in right and still points to itself, while the moved
        // node kept the values 5 and 6.
        Assert.Equal(selfHead, ((int*)selfHead)[0]);
        alarm = (DavAlarmsCRATO*)(((int*)self[0])[0] + 8);
        Assert.Equal(5, Module1.eug(alarm));
        Assert.Equal(6, Module1.euh(alarm));
        // After eqn, the head that self took over from right links back to itself, so its node is
        // gone.
        Module1.eqn((std.fd*)self);
        Assert.Equal(rightHead, ((int*)rightHead)[1]);
        Module1.eqh((std.ff*)self);
        Module1.eqh((std.ff*)right);
    }

    [Fact]
    public void KeepsListsOfOpenAlarmsAndSites()
    {
        int* self = stackalloc int[2];
        int* right = stackalloc int[2];
        Module1.eqr((std.fl*)self);
        Module1.eqr((std.fl*)right);
        Append(self, (int)Module1.equ((std.fl*)self, self[0], self[0]));
        int node = (int)Module1.equ((std.fl*)right, right[0], right[0]);
        Append(right, node);
        Module1.ewy((DavAlarmsOpenTO*)(node + 8), 9);
        int selfHead = self[0];
        int rightHead = right[0];
        Module1.eqf((std.fa*)self, (std.fa*)right);
        AssertMoved(self, right, selfHead, rightHead, 1);
        // The value 9 written through right's node is read back through self, so the move handed
        // over the nodes themselves.
        Assert.Equal(9, Module1.ewx((DavAlarmsOpenTO*)(((int*)self[0])[0] + 8)));
        Assert.Equal(selfHead, ((int*)selfHead)[1]);
        Module1.eqo((std.fa*)self);
        Module1.eqi((std.fg*)self);
        Module1.eqi((std.fg*)right);

        int* sites = stackalloc int[2];
        Module1.faq((std.ha*)sites);
        node = (int)Module1.fat((std.ha*)sites, sites[0], sites[0]);
        Append(sites, node);
        DavSitesTO* site = (DavSitesTO*)(node + 8);
        Module1.fcd(site, (Connected)1);
        // fba stores -2 and fbb reads it back, while the short at offset 110 stays 0, so the value
        // is not kept in the last two bytes.
        Module1.fba(site, -2);
        Assert.Equal((Connected)1, Module1.fbj(site));
        Assert.Equal(-2, Module1.fbb(site));
        Assert.Equal(0, *(short*)((byte*)site + 110));
        Module1.fas((std.gy*)sites, (std.gz*)node);
        Module1.fao((std.gy*)sites);

        int* transfers = stackalloc int[2];
        Module1.eon((std.es*)transfers);
        Assert.Equal(transfers[0], ((int*)transfers[0])[0]);
        Module1.eol((std.eq*)transfers);
    }

    [Fact]
    public void KeepsCStringKeyedTrees()
    {
        int* self = stackalloc int[2];
        Module1.fey((std.hj*)self, null);
        int head = self[0];
        byte* headNode = (byte*)head;
        Assert.Equal(head, ((int*)head)[0]);
        Assert.Equal(head, ((int*)head)[1]);
        Assert.Equal(head, ((int*)head)[2]);
        Assert.Equal(1, headNode[12]);
        Assert.Equal(1, headNode[13]);
        Assert.Equal(0, self[1]);

        // The head's slot 0 holds the leftmost node, slot 1 the root and slot 2 the rightmost, and
        // the count of 3 is set by hand to match.
        int root = TreeNode(Ascii("m"), head, head);
        int left = TreeNode(Ascii("c"), root, head);
        int right = TreeNode(Ascii("t"), root, head);
        ((int*)root)[0] = left;
        ((int*)root)[2] = right;
        ((int*)head)[0] = left;
        ((int*)head)[1] = root;
        ((int*)head)[2] = right;
        self[1] = 3;

        int keySlot;
        ATL.br* key = (ATL.br*)&keySlot;
        *(sbyte**)key = Ascii("d");
        // The test expects the first node whose key is not less than the one given, compared as C
        // strings: d lies between c and m and gives m's node, c matches exactly, and u is past t
        // and gives the head.
        Assert.Equal(root, (int)Module1.ffu((std.hg*)self, key));
        *(sbyte**)key = Ascii("c");
        Assert.Equal(left, (int)Module1.ffu((std.hg*)self, key));
        *(sbyte**)key = Ascii("u");
        Assert.Equal(head, (int)Module1.ffu((std.hg*)self, key));

        int iterator;
        // ffi stores the given node as the iterator's only slot.
        Module1.ffi((std.hw*)&iterator, (std.hv*)root, null);
        Assert.Equal(root, iterator);

        int* other = stackalloc int[2];
        Module1.fey((std.hj*)other, null);
        int otherHead = other[0];
        int only = TreeNode(Ascii("q"), otherHead, otherHead);
        ((int*)otherHead)[0] = only;
        ((int*)otherHead)[1] = only;
        ((int*)otherHead)[2] = only;
        other[1] = 1;
        // Move-assigning the one-node tree returns self and swaps the heads; head's root link
        // points at itself again, so other is left empty.
        Assert.True(Module1.fex((std.hj*)self, (std.hj*)other) == (std.hj*)self);
        AssertMoved(self, other, head, otherHead, 1);
        Assert.Equal(head, ((int*)head)[1]);
        // ffa empties self, which now holds other's former head, so that head's root link points
        // back at it.
        Module1.ffa((std.hj*)self);
        Assert.Equal(otherHead, ((int*)otherHead)[1]);
        Module1.fev((std.hq*)self);
        Module1.fev((std.hq*)other);
    }

    [Fact]
    public void GrowsAnAtlArray()
    {
        int* array = stackalloc int[4];
        // With slot 3 at 8, growing the empty array to 3 elements still makes room for 8.
        array[3] = 8;
        Assert.True(Module1.ery((ATL.ge*)array, 3));
        Assert.Equal(8, array[2]);
        int* buffer = (int*)array[0];
        buffer[0] = 11;
        buffer[2] = 13;
        array[1] = 3;
        // A request within the capacity keeps the same buffer.
        Assert.True(Module1.ery((ATL.ge*)array, 8));
        Assert.Equal((int)buffer, array[0]);

        // Growing from 8 to 10 gives a capacity of 16 in a new buffer; the 3 counted elements are
        // copied and the element after them reads 0.
        Assert.True(Module1.ery((ATL.ge*)array, 10));
        Assert.Equal(16, array[2]);
        buffer = (int*)array[0];
        Assert.Equal(11, buffer[0]);
        Assert.Equal(13, buffer[2]);
        Assert.Equal(0, buffer[3]);

        // With slot 3 at 0, a request of 17 takes the capacity from 16 to 24, and a request of 60
        // goes straight to 60.
        array[3] = 0;
        Assert.True(Module1.ery((ATL.ge*)array, 17));
        Assert.Equal(24, array[2]);
        Assert.True(Module1.ery((ATL.ge*)array, 60));
        Assert.Equal(60, array[2]);
        Assert.Equal(13, ((int*)array[0])[2]);

        buffer = (int*)array[0];
        // 0x40000000 four-byte elements make 2^32 bytes, one more than a 32-bit size holds; ery
        // must report false and keep its buffer and capacity.
        Assert.False(Module1.ery((ATL.ge*)array, 0x40000000));
        Assert.Equal((int)buffer, array[0]);
        Assert.Equal(60, array[2]);
        Module1.erw((ATL.ge*)array);

        int* empty = stackalloc int[4];
        // A zeroed array with no buffer stays without one when the request fails.
        Assert.False(Module1.ery((ATL.ge*)empty, 0x40000000));
        Assert.Equal(0, empty[0]);
        Assert.Equal(0, empty[2]);
    }

    [Fact]
    public void CopiesWithCheckedSizes()
    {
        int source = 0x01020304;
        int destination = 0;
        // A zero size with null pointers copies nothing and returns 0.
        Assert.Equal(0, Module1.esc(null, 0, null, 0));
        Assert.Equal(22, Module1.esc(null, 4, &source, 4));
        Assert.Equal(22, *Module1._errno());
        *Module1._errno() = 0;
        Assert.Equal(22, Module1.esc(&destination, 4, null, 4));
        Assert.Equal(22, *Module1._errno());
        // A destination of 2 bytes against a 4-byte source fails with its own code and leaves the
        // destination untouched.
        Assert.Equal(34, Module1.esc(&destination, 2, &source, 4));
        Assert.Equal(34, *Module1._errno());
        Assert.Equal(0, destination);
        Assert.Equal(0, Module1.esc(&destination, 4, &source, 4));
        Assert.Equal(source, destination);
    }

    [Fact]
    public void ReadsTheCurrentTime()
    {
        long before = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        long time;
        Assert.True(Module1.esb((ATL.CTime*)&time) == (ATL.CTime*)&time);
        Assert.InRange(time, before, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
    }

    [Fact]
    public void KeepsAShortString()
    {
        byte* text = stackalloc byte[24];
        // A stray 65 in byte 0 shows that ezm rewrites the buffer: eza then points at its start
        // and reads an empty string.
        text[0] = 65;
        Module1.ezm((std.gp*)text);
        Assert.True(Module1.eza((std.gp*)text) == (sbyte*)text);
        Assert.Equal(0, *Module1.eza((std.gp*)text));
        Assert.Equal(0, *(int*)(text + 16));

        sbyte* heap = Ascii("a longer text here");
        *(sbyte**)text = heap;
        *(int*)(text + 20) = 16;
        // Once the int at 20 is 16, eza returns the pointer stored in the first 4 bytes instead of
        // the buffer's own address.
        Assert.True(Module1.eza((std.gp*)text) == heap);
        Assert.Equal(2147483647u, Module1.eze((std.gp*)text));
    }

    [Fact]
    public void FindsRuntimeClasses()
    {
        CRuntimeClass* own = Module1.exv();
        Assert.True(own != null);
        Assert.True(Module1.emz() == own && Module1.enl() == own && Module1.epa() == own);
        Assert.True(Module1.eph() == own && Module1.fcv() == own && Module1.fdr() == own);
        Assert.True(Module1.exu() == Module1.hah());
        Assert.True(Module1.hah() != own && Module1.hah() != null);
    }

    [Fact]
    public void EndsAndStartsObjects()
    {
        // dup gives a separate descriptor that can be closed without touching stdout; fcntl
        // command 1 is F_GETFD on Linux, which returns -1 once emm has closed it.
        int socket = dup(1);
        Module1.emm((DavComm*)&socket);
        Assert.Equal(-1, fcntl(socket, 1));

        int net = 5;
        // emt sets the int it is given to -1 and returns the same pointer, and that -1 is then
        // passed to emm.
        Assert.True(Module1.emt((PrivateDavLib*)&net) == (PrivateDavLib*)&net);
        Assert.Equal(-1, net);
        Module1.emm((DavComm*)&net);

        sbyte* ini = Text(Ascii("dav.ini"));
        Module1.ext((DavIniFile*)&ini);

        DavDatabase* db = OpenDatabase();
        Assert.True(Module1.exk(db));
        ((byte*)db)[4] = 0;
        Assert.False(Module1.exk(db));
        Assert.Equal(*(int*)db, (int)Module1.exl(db));
        // eya returns the database for 0 and a non-null pointer for 1.
        Assert.True(Module1.eya(db, 0) == db);
        Assert.True(Module1.eya(OpenDatabase(), 1) != null);
    }
}
