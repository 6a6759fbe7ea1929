/*
 * Wraps user32 calls for window handling and inter-process messages. It can restore and focus a
 * window. It sends a string to another window as WM_COPYDATA tagged with a process type, and
 * decodes such a message on the receiving side. It can also swap a window's minimize and maximize
 * buttons for the caption help button.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

using IOGuide2.Core.Models;

namespace IOGuide2.Core.Utilities;

public static class Win32Utility
{
    public const int GWL_STYLE   = -16;
    public const int GWL_EXSTYLE = -20;
    public const int WS_MINIMIZEBOX = 0x00020000;
    public const int WS_MAXIMIZEBOX = 0x00010000;
    public const int WS_EX_CONTEXTHELP = 0x00000400;
    public const int SC_CONTEXTHELP = 0xF180;
    public const int SW_RESTORE = 0x09;
    public const int WM_COPYDATA = 0x4A;
    public const int WM_SYSCOMMAND = 0x112;

    [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
    private static extern bool SetForegroundWindow(IntPtr hWnd);

    [DllImport("user32.dll", EntryPoint = "ShowWindow")]
    private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

    [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Unicode)]
    private static extern int SendMessage(IntPtr hWnd, int msg, int wParam, ref COPYDATASTRUCT lParam);

    [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
    private static extern int GetWindowLong(IntPtr hwnd, int index);

    [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
    private static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);

    public static void ActivateWindow(IntPtr hWnd)
    {
        // The window is restored before it is brought forward, so a minimized window is shown and
        // not just activated.
        ShowWindow(hWnd, SW_RESTORE);
        SetForegroundWindow(hWnd);
    }

    public static void SendDataMessage(IntPtr hWnd, ProcessType processType, string? data)
    {
        if (hWnd != IntPtr.Zero && !string.IsNullOrWhiteSpace(data))
        {
            // UTF-16 without a terminator; cbData is the byte count, so "abc" sends 6 bytes and
            // the receiver reads 6 / 2 = 3 chars.
            byte[] byteArray = Encoding.Unicode.GetBytes(data);

            // The bytes are copied to unmanaged memory so lpData has a fixed address; SendMessage
            // blocks until the receiver has handled the message, so freeing in finally comes after
            // its use.
            IntPtr intPtr = Marshal.AllocHGlobal(byteArray.Length);

            try
            {
                Marshal.Copy(byteArray, 0, intPtr, byteArray.Length);
                COPYDATASTRUCT cds = new()
                {
                    dwData = (IntPtr)(int)processType,
                    cbData = byteArray.Length,
                    lpData = intPtr
                };

                SendMessage(hWnd, WM_COPYDATA, 0, ref cds);
            }
            finally
            {
                Marshal.FreeHGlobal(intPtr);
            }
        }
    }

    public static COPYDATASTRUCT GetCopyDataStruct(IntPtr lParam)
    {
        // lParam must be the pointer from a WM_COPYDATA message being handled; lpData is valid
        // only while that message is processed.
        return Marshal.PtrToStructure<COPYDATASTRUCT>(lParam);
    }

    public static string? GetDataMessage(COPYDATASTRUCT cds)
    {
        return Marshal.PtrToStringUni(cds.lpData, cds.cbData / sizeof(char));
    }

    public static void ShowContextHelpButton(IntPtr hWnd)
    {
        if (hWnd != IntPtr.Zero)
        {
            int style = GetWindowLong(hWnd, GWL_STYLE);
            // Minimize and maximize are cleared because Windows shows the caption help button only
            // when neither is present.
            int newStyle = style & ~(WS_MINIMIZEBOX | WS_MAXIMIZEBOX);
            _ = SetWindowLong(hWnd, GWL_STYLE, newStyle);

            int exStyle = GetWindowLong(hWnd, GWL_EXSTYLE);
            int newExStyle = exStyle | WS_EX_CONTEXTHELP;
            _ = SetWindowLong(hWnd, GWL_EXSTYLE, newExStyle);
        }
    }
}
