// Stand-in for Winsock (ws2_32): a socket is a file descriptor, closed by Linux's C library.
using System.Runtime.InteropServices;

unsafe partial class Module1
{
    [DllImport("msvcrt.dll", EntryPoint = "close")]
    internal static extern int closesocket(uint s);
}
