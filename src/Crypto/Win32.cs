/*
 * Declares the Windows data-protection calls in crypt32.dll and LocalFree in kernel32.dll, with
 * the blob and prompt structures they take by reference. A caller puts the input bytes in a
 * DataBlob and calls CryptProtectData or CryptUnprotectData. It then copies the result out of
 * dataOut and passes dataOut.Data to LocalFree, because the system allocates that buffer.
 */
using System;
using System.Runtime.InteropServices;

namespace Crypto
{
    internal class Win32
    {
        /// <summary>
        /// Size is the byte count of the buffer at Data.
        /// </summary>
        public struct DataBlob
        {
            public int Size;
            public IntPtr Data;
        }

        [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
        public struct CryptProtectPromptStruct
        {
            public int Size;
            public int Flags;			
            public IntPtr Window;
            public string Message;
        }

        [DllImport("crypt32.dll", CharSet=CharSet.Unicode)]
         public static extern bool CryptProtectData(
        ref DataBlob dataIn,
        string description,
        ref DataBlob optionalEntropy,
        IntPtr reserved,
        ref CryptProtectPromptStruct promptStruct,
        int flags,
        out DataBlob dataOut);

        [DllImport("crypt32.dll", CharSet=CharSet.Unicode)]
          public static extern bool CryptUnprotectData(
          ref DataBlob dataIn,
          string description,
          ref DataBlob optionalEntropy,
          IntPtr reserved,
          ref CryptProtectPromptStruct promptStruct,
          int flags,
          out DataBlob dataOut);

        [DllImport("kernel32.dll", CharSet=CharSet.Unicode)]
        public static extern void LocalFree(IntPtr ptr);
    }
}
