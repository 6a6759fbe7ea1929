/*
 * Sequential-layout struct matching the Win32 COPYDATASTRUCT that is sent with a WM_COPYDATA
 * message.
 */
using System;
using System.Runtime.InteropServices;

namespace IOGuide2.Core.Utilities;

[StructLayout(LayoutKind.Sequential)]
public struct COPYDATASTRUCT
{
    public IntPtr dwData;
    public int cbData;
    public IntPtr lpData;
}
