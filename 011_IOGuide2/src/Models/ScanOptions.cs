/*
 * Scan choices kept in the user settings. ScanOptions and ValueScope are bit flags, so values
 * combine: TCP | Serial is 3. ScanApplyOption picks one of three ways.
 */
using System;

namespace IOGuide2.Models
{
    [Flags]
    public enum ScanOptions
    {
        TCP = 1,
        Serial = 2,
    }

    public enum ScanApplyOption
    {
        OverwriteProject,
        AddToProject,
        OverwriteNA,
    }

    [Flags]
    public enum ValueScope
    {
        Parameter = 1,
        ProcessImage = 2,
    }

    /// <summary>
    /// Instance and attribute of the UDP discovery request.
    /// </summary>
    public enum DeviceType : ushort
    {
        IO = 1,
    }

    public enum DeviceID : ushort
    {
        None = 0,
    }
}
