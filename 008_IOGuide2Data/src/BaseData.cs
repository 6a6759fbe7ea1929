/*
 * Supplies a fixed list of four external tools, each pairing a display name with a relative
 * executable path. The list is built once in a static constructor and exposed through a
 * getter-only property.
 */
using IOGuide2.Core.Models;
using System;
using System.Diagnostics;

namespace IOGuide2.Data
{
    public static class BaseData
    {
        /// <summary>
        /// Being getter-only, this can only be assigned by the static constructor, which runs
        /// before BaseTools is first accessed.
        /// </summary>
        public static ToolItem[] BaseTools { get; }

        static BaseData()
        {
            BaseTools = new ToolItem[]
            {
                new ToolItem("Bootp Server",                                @".\BootpServer\BootpServer.exe"),
                new ToolItem("Modbus Protocol Messenger",                   @".\Modbus Protocol Messenger\ModbusProtocolMessenger.exe"),
                new ToolItem("GT-5521 Position Table Setting Helper",       @".\GT-5521\GT_5521_Position_Table_Setting_Helper.exe"),
                new ToolItem("GT-5904 Setting Helper",                      @".\GT-5904\5904_ConfigurationTool.exe"),
            };

            if (BaseTools == null)
            {
                Trace.Assert(false, "Failed to load base tools.");
                Environment.Exit(-1);
            }
        }
    }
}
