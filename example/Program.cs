/*
 * Runs Module1 routines on hand-built native memory and prints what each leaves behind. A 12-byte
 * database block is made with calloc: a 4-byte allocation goes at offset 0 and byte 4 is set. That
 * block goes to each data-access initializer in turn, reusing one three-int buffer. The program
 * then sets fields of a 112-byte site block, imports a key blob, grows an array and reads the
 * clock, and passes the database to eya last.
 */
using System;

unsafe class Example
{
    static void Main()
    {
        // Pointers are cast to int and offsets are counted in 4-byte steps below, so the output
        // only holds when this prints 4.
        Console.WriteLine("pointer size: " + IntPtr.Size);
        DavDatabase* db = (DavDatabase*)Module1.calloc(1, 12);
        *(int*)db = (int)Module1.@new(4);
        *((byte*)db + 4) = 1;
        Console.WriteLine("database open: " + Module1.exk(db));

        int* dao = stackalloc int[3];
        // Show reads slot 1, where the tests expect each initializer to leave its record pointer.
        void Show(string name) => Console.WriteLine(name + " record: 0x" + dao[1].ToString("x8"));
        Module1.enu((CameraCraDAO*)dao, db);
        Show("CameraCraDAO");
        Module1.epo((CommandLogDAO*)dao, db);
        Show("CommandLogDAO");
        Module1.erb((DavAlarmsCRADAO*)dao, db);
        Show("DavAlarmsCRADAO");
        Module1.euk((DavAlarmsOpenDAO*)dao, db);
        Show("DavAlarmsOpenDAO");
        Module1.exa((DavCounterDAO*)dao, db);
        Show("DavCounterDAO");
        Module1.eyl((DavSchedulerDAO*)dao, db);
        Show("DavSchedulerDAO");
        Module1.ezn((DavSitesDAO*)dao, db);
        Module1.ezp((DavSitesDAO*)dao);
        Show("DavSitesDAO");
        Module1.fdy((MachinesDAO*)dao, db);
        Console.WriteLine("MachinesDAO database: 0x" + dao[0].ToString("x8"));

        DavSitesTO* site = (DavSitesTO*)Module1.calloc(1, 112);
        Module1.fbw(site, 42);
        Module1.fcd(site, (Connected)1);
        Module1.fba(site, 502);
        Console.WriteLine("site " + Module1.fbc(site) + ": connected " + (int)Module1.fbj(site) + ", 16-bit field " + Module1.fbb(site));

        byte* cra = stackalloc byte[52];
        *(uint*)cra = 1;
        *(uint*)(cra + 48) = 0x6610;
        byte* blob = stackalloc byte[28];
        blob[0] = 8;
        blob[1] = 2;
        *(uint*)(blob + 4) = 0x6610;
        *(uint*)(blob + 8) = 16;
        // The 12-byte header plus the key length of 16 fills the 28-byte blob exactly; a
        // successful import leaves its handle at offset 32 of the cra buffer.
        Console.WriteLine("key imported: " + Module1.emh((EncryptCRA*)cra, blob, 28) + ", handle " + *(uint*)(cra + 32));
        blob[0] = 6;
        Console.WriteLine("public key blob imported: " + Module1.emh((EncryptCRA*)cra, blob, 28));

        int* array = stackalloc int[4];
        array[3] = 4;
        Module1.ery((ATL.ge*)array, 10);
        Console.WriteLine("array grown to " + array[2] + " elements");
        Module1.erw((ATL.ge*)array);

        long time;
        Module1.esb((ATL.CTime*)&time);
        // The test checks esb's value against UtcNow in Unix seconds, which is why it is read back
        // with FromUnixTimeSeconds.
        Console.WriteLine("time: " + DateTimeOffset.FromUnixTimeSeconds(time).ToString("u"));

        Module1.eya(db, 1);
        Console.WriteLine("database closed");
    }
}
