// Stand-in for MFC's exception helpers: each AfxThrow function throws a managed exception.
using System;
using System.Runtime.InteropServices;

unsafe class CDBException : Exception
{
    internal readonly short m_nRetCode;
    internal readonly CDatabase* m_pDatabase;
    internal readonly void* m_hstmt;

    internal CDBException(short nRetCode, CDatabase* pdb, void* hstmt)
        : base("database error " + nRetCode)
    {
        m_nRetCode = nRetCode;
        m_pDatabase = pdb;
        m_hstmt = hstmt;
    }
}

unsafe partial class Module1
{
    internal static void AfxThrowDBException(short nRetCode, CDatabase* pdb, void* hstmt)
    {
        // Unlike MFC, which reads ODBC diagnostics for pdb and hstmt into the error text, this
        // message shows only the code.
        throw new CDBException(nRetCode, pdb, hstmt);
    }

    internal static void AfxThrowMemoryException()
    {
        throw new OutOfMemoryException();
    }

    internal static void AfxThrowOleException(int sc)
    {
        throw new COMException(null, sc);
    }

    internal static void AfxThrowInvalidArgException()
    {
        throw new ArgumentException();
    }
}
