/*
 * Gives each native object that Module1 routines take a pointer to its own C# type, so pointers to
 * different objects cannot be mixed without a cast. Most are empty structs. The StructLayout Size
 * on the others fixes their byte size, so pointer arithmetic on them steps by that size and
 * matches the blocks callers allocate, such as the 12-byte database and the 112-byte site.
 */
using System.Runtime.InteropServices;

struct EncryptCRA { }
struct CRuntimeClass { }
struct CRecordset { }
struct CDatabase { }
struct CObject { }
struct CDumpContext { }
struct CArchive { }
struct DavIniFile { }
struct CameraCraDAO { }
struct CommandLogDAO { }
struct DavAlarmsCRADAO { }
struct DavAlarmsOpenDAO { }
struct DavCounterDAO { }
struct DavSchedulerDAO { }
struct DavSitesDAO { }
struct MachinesDAO { }

struct DavComm { internal struct DavSock { } }
struct PrivateDavLib { internal struct PNet { } }
/// <summary>
/// With no named members, Connected values can only be written as casts, such as (Connected)1 in
/// the example and the tests.
/// </summary>
enum Connected { }

/// <summary>
/// Size 12 matches calloc(1, 12) in the example and the tests, which keep an allocation pointer at
/// offset 0 and a byte at offset 4 that turns exk's result on and off.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 12)] struct DavDatabase { }
[StructLayout(LayoutKind.Sequential, Size = 416)] struct CCAMERASCRA { }
[StructLayout(LayoutKind.Sequential, Size = 340)] struct CCOMMANDLOG { }
[StructLayout(LayoutKind.Sequential, Size = 480)] struct CALARMSCRA { }
[StructLayout(LayoutKind.Sequential, Size = 472)] struct CALARMSOPEN { }
[StructLayout(LayoutKind.Sequential, Size = 332)] struct CCOUNTERS { }
[StructLayout(LayoutKind.Sequential, Size = 328)] struct CSCHEDULER { }
[StructLayout(LayoutKind.Sequential, Size = 576)] struct CSITES { }
[StructLayout(LayoutKind.Sequential, Size = 160)] struct DavAlarmsCRATO { }
[StructLayout(LayoutKind.Sequential, Size = 152)] struct DavAlarmsOpenTO { }
/// <summary>
/// The test reads a short at offset 110, the last two bytes of these 112.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 112)] struct DavSitesTO { }

namespace std
{
    struct eq { }
    struct er { }
    struct es { }
    struct et { }
    struct fa { }
    struct fd { }
    struct ff { }
    struct fg { }
    struct fh { }
    struct fi { }
    struct fj { }
    struct fk { }
    struct fl { }
    struct fm { }
    struct gp { }
    struct gr { }
    struct gs { internal struct _Bxty { } }
    struct gy { }
    struct gz { }
    struct ha { }
    struct hb { }
    struct hg { }
    struct hj { }
    struct hm { }
    struct hp { }
    struct hq { }
    struct hs { }
    struct ht { }
    struct hu { }
    struct hv { }
    struct hw { }
    struct ia { }
}

namespace ATL
{
    struct CTime { }
    struct br { }
    struct bs { }
    struct ge { }
}
