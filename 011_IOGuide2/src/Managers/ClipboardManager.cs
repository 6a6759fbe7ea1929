/*
 * Holds the last copy in three slots: module parameter values, an output raw byte array, and a
 * controller component as JSON. Copy methods take a snapshot of raw values, cloning those that
 * implement ICloneable, along with the source module's repository value and compatible revision.
 * Paste methods first ask the stored CopyValue whether the target accepts it. Parameter paste
 * matches values by position, so the i-th stored value goes to the i-th parameter of the target.
 * Module copy and paste errors are logged rather than thrown, but the controller pair has no such
 * handling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.SolmetorParam;
using IOGuide2.Core.Extensions;
using IOGuide2.Core.Models;
using IOGuide2.Managers;
using IOGuide2.Models;
using IOGuide2.Services;
using IOGuide2.Utilities;

namespace IOGuide2.Managers;

/// <summary>クリップボード管理クラス</summary>
internal class ClipboardManager : SingletonBase<ClipboardManager>
{
    /// <summary>
    /// Written only by CopyParameter and read by both parameter paste helpers.
    /// </summary>
    private CopyValue _parameterCopyValue;

    private CopyValue _processImageCopyValue;

    private TempControllerCopyValue _tempControllerCopyValue;

    #region プロパティ

    /// <summary>パラメータのコピー値を取得する</summary>
    public CopyValue ParameterCopyValue
    {
        get => _parameterCopyValue;
        private set => Set(ref _parameterCopyValue, value);
    }

    /// <summary>画像処理結果のコピー値を取得する</summary>
    public CopyValue ProcessImageCopyValue
    {
        get => _processImageCopyValue;
        private set => Set(ref _processImageCopyValue, value);
    }

    /// <summary>コントローラのコピー値を取得する</summary>
    public TempControllerCopyValue TempControllerCopyValue
    {
        get => _tempControllerCopyValue;
        private set => Set(ref _tempControllerCopyValue, value);
    }

    #endregion プロパティ

    protected ClipboardManager()
    {
    }

    #region メソッド

    /// <summary>パラメータをコピーする</summary>
    /// <param name="module">ボードモジュール</param>
    public void CopyParameter(ISolmetorModule module)
    {
        try
        {
            object copyValue = null;

            // NA modules give a flat parameter list, while IO modules give a tree whose Children
            // are cast to ICommParam. Any other module type leaves copyValue null, so nothing is
            // stored.
            if (module is SolmetorNA na)
            {
                copyValue = CopyParameters(na.Parameters);
            }
            else if (module is SolmetorIO io)
            {
                copyValue = CopyParameters(io.Parameters?.Children?.Cast<ICommParam>());
            }

            // A null result keeps any earlier copy in place instead of clearing it.
            if (copyValue != null)
            {
                ParameterCopyValue = new CopyValue(module.RepositoryValue, module.CompatibleRevision, copyValue);
                SingletonBase<LogService>.This.AddLog(SolutionManagerCode.ParameterCopied, module.DisplayName);
            }
        }
        catch (Exception e)
        {
            SingletonBase<LogService>.This.AddLog(e, false);
        }
    }

    /// <summary>パラメータを貼り付ける</summary>
    /// <param name="module">ボードモジュール</param>
    public void PasteParameter(ISolmetorModule module)
    {
        try
        {
            // The comparison with true treats a missing copy (null) the same as a target that
            // cannot accept it.
            if (ParameterCopyValue?.CanPaste(module) == true)
            {
                if (module is SolmetorNA na)
                {
                    PasteNAParameter(na);
                }

                if (module is SolmetorIO io)
                {
                    PasteIOParameter(io);
                }

                SingletonBase<ViewManager>.This.ParameterViewModel.IsActive = true;
            }
        }
        catch (Exception e)
        {
            SingletonBase<LogService>.This.AddLog(e, false);
        }
    }

    /// <summary>画像処理結果をコピーする</summary>
    /// <param name="io">IOモジュール</param>
    public void CopyProcessImage(SolmetorIO io)
    {
        try
        {
            // The pattern match drops the copy if io, Output or the raw value is null, or if the
            // value is not a byte array.
            if (GetCloneValue(io?.Output?.ProjectRawValue) is byte[] raw)
            {
                ProcessImageCopyValue = new CopyValue(io.RepositoryValue, io.CompatibleRevision, raw);
                SingletonBase<LogService>.This.AddLog(SolutionManagerCode.ProcessImageCopied, io.DisplayName);
            }
        }
        catch (Exception e)
        {
            SingletonBase<LogService>.This.AddLog(e, false);
        }
    }

    /// <summary>画像処理結果を貼り付ける</summary>
    /// <param name="io">IOモジュール</param>
    public void PasteProcessImage(SolmetorIO io)
    {
        try
        {
            if (ProcessImageCopyValue?.CanPaste(io) == true)
            {
                io.Output.SetProjectRawValue(ProcessImageCopyValue.Value);
                SingletonBase<LogService>.This.AddLog(SolutionManagerCode.ProcessImagePasted, io.DisplayName);
                SingletonBase<ViewManager>.This.ProcessImageViewModel.IsActive = true;
            }
        }
        catch (Exception e)
        {
            SingletonBase<LogService>.This.AddLog(e, false);
        }
    }

    /// <summary>パラメータをコピーし、コピー値を返す</summary>
    /// <param name="parameters">パラメータ</param>
    /// <returns>コピー値</returns>
    private object[] CopyParameters(IEnumerable<ICommParam> parameters)
    {
        if (parameters != null)
        {
            var list = new List<object>();

            foreach (var parameter in parameters)
            {
                // Clonable values are copied, so the snapshot is a separate object from the
                // module's current value.
                list.Add(GetCloneValue(parameter.ProjectRawValue));
            }

            // Empty input returns null rather than an empty array, so CopyParameter stores
            // nothing.
            if (list.Any() == true)
            {
                return list.ToArray();
            }
        }

        return null;
    }

    /// <summary>NAボードにパラメータを貼り付ける</summary>
    /// <param name="na">NAボード</param>
    private void PasteNAParameter(SolmetorNA na)
    {
        if (na != null && ParameterCopyValue?.Value is object[] values)
        {
            // The index advances for every parameter, including read-only ones, so positions stay
            // aligned with the source. For example, with stored [a, b, c] and a read-only second
            // parameter, a and c are written and b is skipped. A target with more parameters than
            // stored values throws, and PasteParameter logs the error.
            var index = 0;

            foreach (var copyParameter in na.Parameters)
            {
                if (copyParameter.IsEditable == true)
                {
                    copyParameter.SetProjectRawValue(values[index]);
                }

                index++;
            }

            SingletonBase<LogService>.This.AddLog(SolutionManagerCode.ParameterPasted, na.DisplayName);

            // Opens the parameter upload splash window for a synchronizing module after the paste.
            if (na.IsSynchronizing == true)
            {
                SingletonBase<AppManager>.This.OpenParameterUploadSplashWindow(na, false);
            }
        }
    }

    /// <summary>IOボードにパラメータを貼り付ける</summary>
    /// <param name="io">IOボード</param>
    private void PasteIOParameter(SolmetorIO io)
    {
        if (io != null && ParameterCopyValue?.Value is object[] values)
        {
            // Read once and used both for the write rule in the loop and for the size update
            // afterwards.
            var isCommunicating = io.IsCommunicating;
            // Captured before any write, so InvokeUpdatedAction receives the description from
            // before the paste.
            var description = (io.IODataSize as IVariableDataSize)?.Description;
            var index = 0;

            foreach (var copyParameter in io.Parameters.Children.Cast<ICommParam>())
            {
                // While not communicating, an IOSizeParam is written even if it is not editable.
                if (copyParameter.IsEditable == true || (isCommunicating == false && copyParameter is IOSizeParam))
                {
                    copyParameter.SetProjectRawValue(values[index]);
                }

                index++;
            }

            SingletonBase<LogService>.This.AddLog(SolutionManagerCode.ParameterPasted, io.DisplayName);

            // Only when offline is the data size recomputed and the old description handed on.
            if (isCommunicating == false)
            {
                (io.IODataSize as IVariableDataSize)?.Update();
                (io.IODataSize as IVariableDataSize)?.InvokeUpdatedAction(description);
            }

            if (io.IsSynchronizing == true)
            {
                SingletonBase<AppManager>.This.OpenParameterUploadSplashWindow(io, false);
            }
        }
    }

    /// <summary>コントローラをコピーする</summary>
    /// <param name="component">コンポーネント</param>
    public void CopyTempController(TempControllerComponent component)
    {
        // Stores a JSON snapshot, so later edits to the component do not change the copy.
        TempControllerCopyValue = new TempControllerCopyValue(JsonParserUtility.FromObject(component));
    }

    /// <summary>コントローラを貼り付ける</summary>
    /// <param name="component">コンポーネント</param>
    public void PasteTempController(TempControllerComponent component)
    {
        if (TempControllerCopyValue != null)
        {
            // The reader is disposed at the end of the block. PopulateObject fills the existing
            // component rather than creating a new one.
            using var reader = TempControllerCopyValue.Value.CreateReader();
            JsonParserUtility.PopulateObject(component, reader);
        }
    }

    /// <summary>値を複製した値を取得する</summary>
    /// <param name="value">値</param>
    /// <returns>複製した値</returns>
    private object GetCloneValue(object value)
    {
        // Other values are returned as they are, so a reference type without ICloneable stays
        // shared with its source.
        if (value is ICloneable cloneable)
        {
            return cloneable.Clone();
        }

        return value;
    }

    #endregion メソッド
}
