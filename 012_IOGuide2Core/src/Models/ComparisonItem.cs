/*
 * Provides the base for items that compare a value saved in the project with the value a connected
 * device reports, plus the IO module and input/output size items. ComparisonResult is recomputed
 * on every read from OnlineValue and ProjectValue. Subclasses turn it into an
 * OnlineComparisonCode. IOComparisonItem also folds in its size items and parameter items and
 * reports the first code that is not Matched. IO sizes are read from the device at most once per
 * item by ReadIOSizeAsync, and they count only after that read.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Common.SolmetorParam.Ports;
using Common.SolmetorParam.Utilities;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Utilities;

namespace IOGuide2.Core.Models
{
    /// <summary>
    /// モデルとその正常値を持つアイテムを表します。
    /// </summary>
    public abstract class ComparisonItem<TModel, TValue> : IComparisonItem
    {
        public abstract OnlineComparisonCode OnlineComparisonCode { get; }
        object IComparisonItem.Model => this.Model;
        object IComparisonItem.OnlineValue => this.OnlineValue;
        object IComparisonItem.ProjectValue => this.ProjectValue;

        /// <summary>
        /// モデルを取得します。
        /// </summary>
        public TModel Model { get; }

        /// <summary>
        /// PC側の値を取得または設定します。
        /// </summary>
        public TValue ProjectValue { get; protected set; }

        /// <summary>
        /// モジュールの値を取得または設定します。
        /// </summary>
        public TValue OnlineValue { get; set; }

        /// <summary>
        /// PCとモジュールの値比較結果を取得します。
        /// </summary>
        public ComparisonResult ComparisonResult
        {
            get
            {
                // The order of checks matters. A missing online value means communication failed,
                // even when the project value is also missing. Only after that does a missing
                // project value mean the device reports something the project lacks.
                if (this.OnlineValue == null)
                    return ComparisonResult.CommunicationFailed;

                if (ProjectValue == null)
                    return ComparisonResult.NotPresentInProject;

                // Uses TValue's Equals, so strings compare by content: project "X" against online
                // "X" gives Match, and "X" against "Y" gives Mismatch.
                if (ProjectValue.Equals(OnlineValue))
                    return ComparisonResult.Match;

                return ComparisonResult.Mismatch;
            }
        }

        public ComparisonItem(TModel model, TValue projectValue)
        {
            Model = model;
            ProjectValue = projectValue;
        }
    }

    public class InputSizeComparisonItem : IOSizeComparisonItem
    {
        public InputSizeComparisonItem(TotalValue projectValue)
            : base(SingletonBase<LanguageManager>.This.UI["Common.Text.InputSize"], projectValue)
        {
        }
    }

    /// <summary>
    /// IOモデルと正常値を持つアイテムを表します。
    /// </summary>
    public class IOComparisonItem : ComparisonItem<SolmetorIO, string>
    {
        /// <summary>
        /// Holds the caller's request only; IOSizeCompare also requires the module's data size to
        /// be variable.
        /// </summary>
        private readonly bool _ioSizeCompare;

        /// <summary>
        /// IOサイズ比較の有効の有無を取得します。
        /// </summary>
        public bool IOSizeCompare => _ioSizeCompare && Model?.IODataSize is IVariableDataSize;

        /// <summary>
        /// データサイズ比較を行ったかを取得または設定します。
        /// </summary>
        public bool IOSizeCompared { get; private set; }

        /// <summary>
        /// インサイズの比較項目を取得します。
        /// </summary>
        public InputSizeComparisonItem InputSize { get; }

        /// <summary>
        /// アウトサイズの比較項目を取得します。
        /// </summary>
        public OutputSizeComparisonItem OutputSize { get; }

        public override OnlineComparisonCode OnlineComparisonCode
        {
            get
            {
                // Module identity comes first: a different model name is a configuration mismatch
                // before sizes or parameters are looked at.
                if (this.ComparisonResult != ComparisonResult.Match)
                    return OnlineComparisonCode.ConfigurationMismatch;

                // Sizes count only after ReadIOSizeAsync has run. Before that, the item can report
                // Matched even though no size was read.
                if (
                        (IOSizeCompared) &&
                        (
                        (this.InputSize.ComparisonResult != ComparisonResult.Match) ||
                        (this.OutputSize.ComparisonResult != ComparisonResult.Match)
                        )
                    )

                    return OnlineComparisonCode.ConfigurationMismatch;

                // Parameters are checked last, and the code of the first parameter that does not
                // match is returned.
                foreach (var item in ParamItems)
                {
                    if (item.OnlineComparisonCode != OnlineComparisonCode.Matched)
                        return item.OnlineComparisonCode;
                }
                return OnlineComparisonCode.Matched;
            }
        }

        /// <summary>
        /// パラメータ一覧を取得します。
        /// </summary>
        public List<ParamComparisonItem> ParamItems { get; } = new List<ParamComparisonItem>();

        /// <summary>
        /// A form with no model. Its size items stay null, and ComparisonResult is
        /// CommunicationFailed until an online value is set.
        /// </summary>
        public IOComparisonItem() : base(null, null) { }

        public IOComparisonItem(SolmetorIO model, bool ioSizeCompare)
            : base(model, model.ModelName)
        {
            _ioSizeCompare = ioSizeCompare;

            // Size items are created only when comparison is enabled and the size is variable.
            // Otherwise InputSize and OutputSize are null, which is why every use first checks
            // IOSizeCompare or IOSizeCompared.
            if (IOSizeCompare)
            {
                InputSize = new InputSizeComparisonItem(new TotalValue(Model.InputLength));
                OutputSize = new OutputSizeComparisonItem(new TotalValue(Model.OutputLength));
            }
        }

        public async Task ReadIOSizeAsync(ICommPort commPort, CancellationToken cancelToken)
        {
            // Runs at most once per item. If either read throws, IOSizeCompared stays false, and a
            // later call tries both reads again.
            if (IOSizeCompare && (!IOSizeCompared))
            {
                await ReadInputSizeAsync(commPort, cancelToken);
                await ReadOutputSizeAsync(commPort, cancelToken);
                IOSizeCompared = true;
            }
        }

        private async Task ReadInputSizeAsync(ICommPort commPort, CancellationToken cancelToken)
        {
            // プロジェクトのIO数を超えないこと
            // 先頭に空白スロット挿入されている場合、本値が1超える
            if (((commPort != null) && IOSizeCompare) && (Model.Slot > 0))
            {
                // The slot number becomes a zero-based index for the request, so slot 3 is sent as
                // index 2. Slot 0 is skipped, which leaves the online value null, and the size
                // then reports CommunicationFailed.
                int convertIndex = Model.Slot - 1;
                var sendPacket = MODBUSCommInfo.GetIOCommInfo(convertIndex, 0x2008, 0x0002);
                var recvBuff = await commPort.ReadAsync(sendPacket, cancelToken);
                // The first 16-bit value of the reply, read in machine byte order by BitConverter,
                // is converted to a byte length so it can be compared with the project's input
                // length.
                int inputSize = ParamUtility.GetByteLength(BitConverter.ToUInt16(recvBuff, 0));
                this.InputSize.OnlineValue = new TotalValue(inputSize);
            }
        }

        private async Task ReadOutputSizeAsync(ICommPort commPort, CancellationToken cancelToken)
        {
            // プロジェクトのIO数を超えないこと
            // 先頭に空白スロット挿入されている場合、本値が1超える
            if (((commPort != null) && IOSizeCompare) && (Model.Slot > 0))
            {
                // Same index conversion and byte-length conversion as the input read, using the
                // output register.
                int convertIndex = Model.Slot - 1;
                var sendPacket = MODBUSCommInfo.GetIOCommInfo(convertIndex, 0x2009, 0x0002);
                var recvBuff = await commPort.ReadAsync(sendPacket, cancelToken);
                int outputSize = ParamUtility.GetByteLength(BitConverter.ToUInt16(recvBuff, 0));
                this.OutputSize.OnlineValue = new TotalValue(outputSize);
            }
        }

    }
}
