// Stand-in for CryptoAPI (advapi32): CryptImportKey keeps a copy of a plaintext session key under
// a new handle, and CryptSetKeyParam records the key's algorithm.
using System.Collections.Generic;
using System.Runtime.InteropServices;

unsafe partial class Module1
{
    sealed class CryptKey
    {
        internal byte[] Material;
        internal uint AlgId;
    }

    static readonly List<CryptKey> cryptKeys = new List<CryptKey>();

    // A PLAINTEXTKEYBLOB: BLOBHEADER (bType 8, bVersion 2, reserved, aiKeyAlg), the key length,
    // then the key bytes.
    internal static int CryptImportKey(uint hProv, byte* pbData, uint dwDataLen, uint hPubKey, uint dwFlags, uint* phKey)
    {
        if (hProv == 0 || hPubKey != 0 || dwDataLen < 12 || pbData[0] != 8 || pbData[1] != 2)
        {
            return 0;
        }
        uint keyLength = *(uint*)(pbData + 8);
        if (keyLength == 0 || keyLength > dwDataLen - 12)
        {
            return 0;
        }
        CryptKey key = new CryptKey { Material = new byte[keyLength], AlgId = *(uint*)(pbData + 4) };
        Marshal.Copy((System.IntPtr)(pbData + 12), key.Material, 0, (int)keyLength);
        lock (cryptKeys)
        {
            cryptKeys.Add(key);
            *phKey = (uint)cryptKeys.Count;
        }
        return 1;
    }

    internal static int CryptSetKeyParam(uint hKey, uint dwParam, byte* pbData, uint dwFlags)
    {
        lock (cryptKeys)
        {
            if (dwParam != 7 || hKey == 0 || hKey > cryptKeys.Count)
            {
                return 0;
            }
            cryptKeys[(int)hKey - 1].AlgId = *(uint*)pbData;
        }
        return 1;
    }
}
