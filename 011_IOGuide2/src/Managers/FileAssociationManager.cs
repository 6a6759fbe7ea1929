/*
 * Lets a later launch pass its command line to an instance that is already running.
 * GetRunningProcess looks for another process with the current process name. WndProc parses a
 * received argument string into IOGuide2CommandLine, opens its project and brings the main window
 * forward.
 */
using System.Diagnostics;
using System.Linq;
using System.Windows;
using CommandLine;
using IOGuide2.AutoUpdater.Common;
using IOGuide2.Core.Models;

namespace IOGuide2.Managers;

/// <summary>ファイル関連付け管理クラス</summary>
internal class FileAssociationManager : SingletonBase<FileAssociationManager>
{
    #region ヘルパーメソッド

    /// <summary>起動中プロセスを取得する</summary>
    /// <returns>プロセス</returns>
    internal Process GetRunningProcess()
    {
        var current = Process.GetCurrentProcess();

        // Returns null when no other process with that name exists.
        return Process.GetProcessesByName(current.ProcessName).FirstOrDefault(x => current.Id != x.Id);
    }

    internal void WndProc(string data)
    {
        // Splits the raw string the way a command line would be split before parsing.
        var args = CommandLine.UnParserExtensions.SplitArgs(data, true);
        var param = Parser.Default.ParseArguments<IOGuide2CommandLine>(args);

        SingletonBase<SolutionManager>.This.OpenProject(param.Value.Project);

        Application.Current?.MainWindow?.Activate();
    }

    #endregion ヘルパーメソッド
}
