// Stand-in for the Microsoft C runtime and the C++ operators new and delete. Linux's C library does
// the work (Mono maps msvcrt.dll to libc.so.6); the invalid-parameter handlers and the unwind
// helper are managed.
using System;
using System.Runtime.InteropServices;

unsafe partial class Module1
{
    [DllImport("msvcrt.dll", EntryPoint = "malloc")]
    internal static extern void* @new(uint size);

    [DllImport("msvcrt.dll", EntryPoint = "free")]
    internal static extern void delete(void* p);

    internal static void delete(void* p, uint size)
    {
        delete(p);
    }

    [DllImport("msvcrt.dll")]
    internal static extern void* calloc(uint count, uint size);

    [DllImport("msvcrt.dll")]
    internal static extern void free(void* p);

    [DllImport("msvcrt.dll")]
    internal static extern void* memmove(void* dest, void* src, uint count);

    [DllImport("msvcrt.dll")]
    internal static extern int strcmp(sbyte* a, sbyte* b);

    [DllImport("msvcrt.dll", EntryPoint = "__time64")]
    internal static extern long _time64(long* timer);

    [DllImport("msvcrt.dll", EntryPoint = "__errno_location")]
    internal static extern int* _errno();

    // As under a handler that lets the caller return its error code.
    internal static void _invalid_parameter_noinfo()
    {
    }

    internal static void _invalid_parameter_noinfo_noreturn()
    {
        throw new ArgumentException("invalid parameter");
    }

    internal static void ___CxxCallUnwindDelDtor(delegate*<void*, void> dtor, void* obj)
    {
        dtor(obj);
    }
}
