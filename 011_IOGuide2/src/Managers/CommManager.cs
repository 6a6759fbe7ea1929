/*
 * Lends out and takes back Modbus communication ports for network adapters (NAs), checks a
 * project's or an NA's configuration against the connected devices before communicating, and runs
 * the upload, download, compare, synchronize, scan and restart operations over those ports. Ports
 * are built on clients taken from a shared ClientContainer for a given comm bus: AllocateCommPort
 * wraps the client in a TCP or serial port, and ReleaseCommPortAsync hands the client back.
 * Project-wide monitoring and synchronization start only after CheckConfigurationAsync has
 * allocated ports and the comparison reports Matched, and the ports then stay on the NAs.
 * Single-NA operations go through RunAsyncWithCheckConfiguration, which borrows a port only when
 * the NA is not already communicating and returns it afterwards. Comparison and scan code reads
 * product codes from the device and resolves them to models through the product service
 * repositories.
 */
using IOGuide2.AppResources;
using IOGuide2.Core;
using IOGuide2.Core.Configs;
using IOGuide2.Core.Extensions;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using IOGuide2.Core.Utilities;
using IOGuide2.Models;
using IOGuide2.Services;
using IOGuide2.ViewModel;
using Common.SolmetorParam;
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using comportparam = Common.SolmetorParam.Ports;
using static System.BitConverter;
using static System.Buffer;

namespace IOGuide2.Managers
{
    /// <summary>
    /// Managers the communicate.
    /// </summary>
    internal class CommManager : SingletonBase<CommManager>, ICommService
    {
        #region Members

        // 製品情報サービス
        private readonly IProductService _productService;

        // クライアントコンテナ
        private readonly ClientContainer _clientContainer;

        #endregion Members

        #region Property

        /// <summary>
        /// シリアル通信時の通信先ノード接続確認用診断値
        /// </summary>
        public ushort DiagValue { get; }

        /// <summary>
        /// シリアル通信時の診断テスト用通信情報
        /// </summary>
        public ModbusDiagCommInfo DiagCommInfo { get; }

        /// <summary>
        /// シリアル通信時の通信リスタート用通信情報
        /// </summary>
        public ModbusDiagCommInfo RestartCommInfo { get; }

        #endregion Property

        #region Constructors

        /// <summary>
        /// Prevents a default instance of the <see cref="CommManager"/> class from being created.
        /// </summary>
        private CommManager()
        {
            // In design mode _productService stays null; only the runtime path fetches it from the
            // service locator.
            if (!ViewModelBase.IsInDesignModeStatic)
            {
                _productService = ServiceLocator.Current.GetInstance<IProductService>();
            }
            // The container is created in both modes and lives as long as this singleton, so every
            // port allocated through this manager draws on the same container.
            _clientContainer = new();

            // Fixed values exposed through the properties; within this class only RestartCommInfo
            // is used, in RestartNetworkAdapterAsync.
            DiagValue = 0xABCD;
            DiagCommInfo = new ModbusDiagCommInfo(0x0000, 0x0002);
            RestartCommInfo = new ModbusDiagCommInfo(0x0001, 0x0002);
        }

        #endregion Constructors

        #region methods

        /// <summary>
        /// 保持している通信クライアントを解放する
        /// </summary>
        public async Task StopAllCommunicateAsync()
        {
            // Projects are stopped one after another, each with monitoring stopped before
            // synchronization; an exception from either call ends the loop, and later projects are
            // not stopped by this call.
            foreach (var project in SolutionManager.This.Solution.Projects)
            {
                await project.StopMonitoringAsync(LogService.This);
                await project.StopSynchronizeAsync(LogService.This);
            }
        }

        /// <summary>
        /// ネットワークアダプタ向けの通信ポートを発行する
        /// </summary>
        public IModbusCommPort AllocateCommPort(IModbusCommBus commBus)
        {
            // Returns null when the bus is null or when the container hands back a client that is
            // neither a TcpClient nor a SerialClient, so callers get a null port rather than an
            // exception.
            if (commBus is not null)
            {
                // The client comes from the shared container, and ReleaseCommPortAsync with the
                // same bus is the matching call that gives it back.
                var client = _clientContainer.Allocate(commBus);
                if (client is TcpClient tcpClient)
                {
                    // Both port types are bound to the bus's NodeAddress, so every request through
                    // the port targets that node.
                    return new ModbusTcpCommPort(tcpClient, commBus.NodeAddress);
                }
                else if (client is SerialClient serialClient)
                {
                    return new ModbusSerialCommPort(serialClient, commBus.NodeAddress);
                }
            }

            return null;
        }

        /// <summary>
        /// 各NAに通信ポートを設定する
        /// </summary>
        /// <param name="naList"></param>
        public void AllocateCommPorts(IList<SolmetorNA> naList)
        {
            // SetCommPort is called for every NA, including those without a comm bus, which
            // receive null.
            foreach (var na in naList)
            {
                na.SetCommPort(AllocateCommPort(na.CommBus));
            }
        }

        /// <summary>
        /// 使用した通信クライアントを解放する
        /// </summary>
        public async Task ReleaseCommPortAsync(IModbusCommBus commBus)
        {
            // Only the container client is released here; clearing the NA's port reference is left
            // to the caller, as ReleaseCommPorts and RunAsyncWithCheckConfiguration do right
            // after.
            await _clientContainer.ReleaseAsync(commBus);
            return;
        }

        /// <summary>
        /// 各NAに設定した通信ポートを解除する
        /// </summary>
        /// <param name="naList"></param>
        public async Task ReleaseCommPorts(IList<SolmetorNA> naList)
        {
            // Runs in sequence: each NA's client is released and awaited before its port is
            // cleared and the next NA is handled, so an exception stops the loop with later NAs
            // still holding their ports.
            foreach (var na in naList)
            {
                await ReleaseCommPortAsync(na.CommBus);
                na.SetCommPort(null);
            }
        }

        /// <summary>
        /// Starts the monitoring asynchronous.
        /// </summary>
        /// <param name="project">The project.</param>
        public async Task StartMonitoringAsync(Project project)
        {
            // Does nothing if the project is already monitoring; otherwise monitoring starts only
            // when the configuration check passes, and the ports that check allocated remain on
            // the NAs.
            if (project.IsMonitoring is false)
            {
                // Modbus通信周りの設定を確認
                if (await CheckConfigurationAsync(project))
                {
                    project.StartMonitoring(LogService.This, CommManager.This);
                }
            }
            return;
        }

        /// <summary>
        /// Starts the synchronize asynchronous.
        /// </summary>
        /// <param name="project">The project.</param>
        public async Task StartSynchronizeAsync(Project project)
        {
            // Same gate as StartMonitoringAsync but keyed on IsSynchronizing; when the project is
            // already communicating, the check below returns true without comparing and
            // synchronization starts at once.
            if (project.IsSynchronizing is false)
            {
                // Modbus通信周りの設定を確認
                if (await CheckConfigurationAsync(project))
                {
                    project.StartSynchronize(LogService.This, CommManager.This);
                }
            }
            return;
        }

        #region Comparison

        /// <summary>
        /// Modbus通信を始める前に設定値を確認
        /// </summary>
        private async Task<bool> CheckConfigurationAsync(Project project)
        {
            // 通信中でなければ確認をする
            if (project.IsCommunicating is false)
            {
                // プロジェクトの設定チェック
                if (SolutionManager.This.ValidationCheck(project) is false)
                {
                    // A failed project validation ends the check before any port is allocated, so
                    // nothing has to be released on this path.
                    return false;
                }

                // 使用可能ネットワークアダプタ数
                if (project.NAList.Any(x => x.CommBus is not null) is false)
                {
                    // 使用可能なネットワークアダプタがありません。
                    AppManager.This.ShowNoAvailableNetworkAdapter(project);

                    // エラー終了
                    return false;
                }

                // ネットワークアダプタごとに通信ポートを各自設定
                AllocateCommPorts(project.NAList);

                // The comparison item returned by the splash window decides the outcome; a null
                // item counts as failure just like any code other than Matched.
                var comparisonItem = AppManager.This.OpenOnlineComparisonSplashWindow(project, ComparisonOptions.Configuration);

                // モデル違い／入出力構成・順序違いであるかを判定
                if (comparisonItem is null || comparisonItem.OnlineComparisonCode != OnlineComparisonCode.Matched)
                {
                    // NAに設定した通信ポートを解除
                    await ReleaseCommPorts(project.NAList);

                    // Ports are released first, then the result, possibly null, is shown with both
                    // flags set to true.
                    AppManager.This.ShowComparisonResultMessageBox(project, comparisonItem, true, true);

                    return false;
                }
            }

            // True both when every check passed and when the project was already communicating, in
            // which case nothing was checked or allocated here.
            return true;
        }

        /// <summary>
        /// NA設定値比較
        /// </summary>
        /// <param name="naComparisonItem"></param>
        /// <param name="cancelToken"></param>
        /// <returns></returns>
        private async Task CompareConfigurationAsync(NAComparisonItem naComparisonItem, CancellationToken cancelToken)
        {
            // Every exception, cancellation included, is swallowed, so a failed read leaves the
            // online values filled only as far as they got; callers judge the outcome only through
            // OnlineComparisonCode.
            try
            {
                var na = naComparisonItem.Model;

                // IO自動認識スロット数を取得
                var data = await na.CommPort.ReadAsync(MODBUSCommInfo.ExpansionSlotNo, cancelToken);
                // ioCount is the slot count from the first two bytes of the reply, converted with
                // BitConverter.
                var ioCount = ToUInt16(data, 0);

                // IO情報デフォルトのリスト件数を取得
                int iOItemCount = naComparisonItem.IOItems.Count;
                // The IO list is padded so indexes 0 to ioCount - 1 exist for the loop below; for
                // example 3 offline items and ioCount 5 adds 2 empty items. A longer list is left
                // as is, and its extra items get no online value.
                if (ioCount > iOItemCount)
                {
                    // IO自動認識スロット数分の不足したリストを補完
                    for (int k = 0; k < ioCount - iOItemCount; k++)
                    {
                        naComparisonItem.IOItems.Add(new IOComparisonItem());
                    }
                }

                // IO自動認識スロット数 + 1のリビジョン読み出し
                data = await na.CommPort.ReadAsync(new ModbusCommInfo(0x1113, (ushort)((ioCount + 1) * 2)), cancelToken);

                // 製品情報取得
                var productCodes = new ushort[ioCount + 1];
                // The request asked for (ioCount + 1) * 2 bytes, one ushort per module: with
                // ioCount 3 that is 8 bytes filling productCodes[0..3], where index 0 is the NA's
                // code and indexes 1 to 3 are the slots in order.
                BlockCopy(data, 0, productCodes, 0, data.Length);

                // NAの製品情報取得
                var NADevice = _productService.NARepository.GetByDeviceID(productCodes[0]);

                // An unknown NA still gets a display value, and NADevice stays null, so the IO
                // lookups below pass a null series category.
                if (NADevice is null)
                {
                    naComparisonItem.OnlineValue = LanguageManager.This.UI["Model.UnknownNA"];
                }
                else
                {
                    naComparisonItem.OnlineValue = NADevice.ModelName;
                }

                // Product code k maps to IOItems[k - 1], which the padding above guarantees to
                // exist.
                for (int k = 1; k < productCodes.Length; k++)
                {
                    // IOの比較情報
                    var IOItem = naComparisonItem.IOItems[k - 1];

                    var IODevice = _productService.IORepository.GetByDeviceID(productCodes[k], NADevice?.Series?.Category);

                    if (IODevice is null)
                    {
                        IOItem.OnlineValue = LanguageManager.This.UI["Model.UnknownIO"];
                    }
                    else
                    {
                        IOItem.OnlineValue = IODevice.ModelName;
                    }
                }

                // IO sizes are read only once the comparison stands at Matched, one slot after
                // another in list order.
                if (naComparisonItem.OnlineComparisonCode == OnlineComparisonCode.Matched)
                {
                    foreach (var ioItem in naComparisonItem.IOItems)
                    {
                        // I/Oのサイズを読み出し
                        await ioItem.ReadIOSizeAsync(na.CommPort, cancelToken);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Applies the comparison result asynchronous.
        /// </summary>
        /// <param name="naComparisonItem">The na comparison item.</param>
        /// <param name="cancelToken">The cancel token.</param>
        /// <returns></returns>
        private async Task CompareParameterAsync(NAComparisonItem naComparisonItem, CancellationToken cancelToken)
        {
            // Taken outside the try so the catch and finally blocks can use it.
            var na = naComparisonItem.Model;

            try
            {
                // NA本体も編集中でない時は読み出し
                // ※ユーザパラメータリセット時に時間がかかるので1度だけ読み出すためにこの判定が追加されている。
                var isNeededReadNA = !na.IsEditing;
                if (isNeededReadNA)
                {
                    await na.ParameterReadAsync(cancelToken);
                }

                foreach (var comparisonParameter in na.Parameters)
                {
                    // 編集可能な（カレントグループに存在し、表示階層が最下層でない）パラメータならば設定値取得
                    if (comparisonParameter.IsEditable)
                    {
                        var paramItem = new ParamComparisonItem(comparisonParameter);
                        naComparisonItem.ParamItems.Add(paramItem);

                        // When the NA is being edited its parameters were not read, so the items
                        // are still added for the comparison list but their online value is not
                        // updated.
                        if (isNeededReadNA)
                        {
                            paramItem.UpdateOnlineValue();
                        }
                    }
                }

                foreach (var io in na.IOExpansionSlot)
                {
                    // 非搭載、EmptyTypeはパラメータ取得不可
                    if (io.NonIDType || io.Parameters is null)
                    {
                        continue;
                    }

                    // IOも編集中でない時は読み出し
                    // ※ユーザパラメータリセット時に時間がかかるので1度だけ読み出すためにこの判定が追加されている。
                    var isNeededReadIO = !io.IsEditing;
                    if (isNeededReadIO)
                    {
                        await io.ParameterReadAsync(cancelToken);
                    }

                    // io.Parameters is cast to Param and each child to ICommParam; a failed cast
                    // throws into the catch below, where it is logged.
                    foreach (var ioParameter in ((Param)io.Parameters).Children.Cast<ICommParam>())
                    {
                        // 見えて編集できるパラメータもしくはIOサイズパラメータならば
                        if (ioParameter.IsEditable || ioParameter is IOSizeParam)
                        {
                            var paramItem = new ParamComparisonItem(ioParameter);
                            // Slot numbers are 1-based, so slot 1 goes to IOItems[0]; the list
                            // must already hold an item for every slot, which the padding in
                            // CompareConfigurationAsync provides when configuration was compared
                            // first.
                            naComparisonItem.IOItems[io.Slot - 1].ParamItems.Add(paramItem);

                            if (isNeededReadIO)
                            {
                                paramItem.UpdateOnlineValue();
                            }
                        }
                    }
                }
            }
            catch (Exception e) when (e is not OperationCanceledException)
            {
                // Cancellation is not caught here and reaches the caller; any other failure is
                // logged with the NA's name and the method ends with whatever items were
                // collected.
                LogService.This.AddLogWithException(CommManagerCode.ParameterUploadFailed, e, na?.DisplayName);
            }
            finally
            {
                // 比較終了したら編集中フラグを落とす。
                na?.SetParameterOffline();
            }
        }

        /// <summary>
        /// ネットワークアダプタと装着IOの製品情報をスキャンする
        /// </summary>
        /// <param name="commPort"></param>
        /// <param name="commBus"></param>
        /// <param name="cancelToken"></param>
        /// <returns></returns>
        public async Task<NAScanItem> ScanAsync(comportparam.ICommPort commPort, IModbusCommBus commBus, CancellationToken cancelToken)
        {
            // Reads run in sequence over the given port: revision, slot count, product codes, then
            // one four-byte read per slot; any failure or cancellation returns null instead of a
            // partial item.
            try
            {
                // リビジョン取得
                var data = await commPort.ReadAsync(MODBUSCommInfo.Revision, cancelToken);
                var revision = ToUInt16(data, 0);

                // IO自動認識スロット数を取得
                data = await commPort.ReadAsync(MODBUSCommInfo.ExpansionSlotNo, cancelToken);
                var expansionSlotNo = ToUInt16(data, 0);

                // IO自動認識スロット数 + 1のリビジョン読み出し
                data = await commPort.ReadAsync(new ModbusCommInfo(0x1113, (ushort)((expansionSlotNo + 1) * 2)), cancelToken);

                // 製品情報取得
                var productCodes = new ushort[expansionSlotNo + 1];
                // Same layout as in CompareConfigurationAsync: productCodes[0] is the NA and
                // productCodes[i + 1] belongs to slot index i.
                BlockCopy(data, 0, productCodes, 0, data.Length);

                // NAの製品情報取得
                var naDevice = _productService.NARepository.GetByDeviceID(productCodes[0]);

                // The scan item is given commBus.DeepCopy() rather than the caller's instance.
                var naScanedItem = new NAScanItem(productCodes[0], revision, naDevice, commBus.DeepCopy());

                for (int i = 0; i < expansionSlotNo; i++)
                {
                    // IO情報の読み出し
                    var ioProductCode = productCodes[i + 1];
                    // Per-slot read built from the zero-based slot index i; its four bytes are
                    // reduced to ioRevision below.
                    data = await commPort.ReadAsync(MODBUSCommInfo.GetIOCommInfo(i, 0x2017, 4), cancelToken);

                    // UI情報
                    var ioRevision = (ushort)((ToInt32(data, 0) >> 16 & 0xff) << 8 | (ToInt32(data, 0) & 0xff));

                    // デバイス情報
                    var ioDevice = _productService.IORepository.GetByDeviceID(ioProductCode, naDevice?.NASeriesCategory);

                    // ioRevision above takes the low byte of the upper 16 bits as its high byte
                    // and the lowest byte as its low byte; a value of 0x00120034 gives 0x1234.
                    naScanedItem.IOList.Add(new IOScanItem(ioProductCode, ioRevision, ioDevice));
                }

                return naScanedItem;
            }
            catch
            {
                // Callers must treat null as a failed scan, which also covers cancellation.
                return null;
            }
        }

        /// <summary>
        /// 宛先（オフライン）のプロジェクトとオンライン機器と比較し、結果を返す
        /// </summary>
        public async Task<ProjectComparisonItem> OnlineCompareAsync(Project project, bool ioSizeCompare, ComparisonOptions comparisonOptions, System.Threading.CancellationToken cancelToken)
        {
            // Builds the comparison tree from the offline project and then fills in online values;
            // ioSizeCompare is only handed to the item's constructor.
            var comparisonItem = new ProjectComparisonItem(project, ioSizeCompare);

            try
            {
                if (comparisonOptions.HasFlag(ComparisonOptions.Configuration))
                {
                    // Configuration comparisons for all NAs run concurrently, each over its own
                    // NA's port; each one swallows its own failures, so WhenAll only waits for
                    // them all to finish.
                    var tasks = new List<Task>();

                    foreach (var naComparisonItem in comparisonItem.NAItems)
                    {
                        tasks.Add(CompareConfigurationAsync(naComparisonItem, cancelToken));
                    }

                    // 設定値比較処理の終了を待つ
                    await Task.WhenAll(tasks);

                    // 機種違い・相違で引っかかったら終了
                    if (comparisonItem.OnlineComparisonCode != OnlineComparisonCode.Matched)
                    {
                        // Parameter comparison is skipped on a mismatch; the finally block still
                        // runs and sets OnlineValue to false before this item is returned.
                        return comparisonItem;
                    }
                }

                if (comparisonOptions.HasFlag(ComparisonOptions.Parameter))
                {
                    // Parameter comparisons also run concurrently per NA; cancellation thrown
                    // inside them makes WhenAll throw, and the empty catch below absorbs it.
                    var tasks = new List<Task>();

                    foreach (var naComparisonItem in comparisonItem.NAItems)
                    {
                        tasks.Add(CompareParameterAsync(naComparisonItem, cancelToken));
                    }

                    // パラメータ比較処理の終了を待つ
                    await Task.WhenAll(tasks);
                }

                // キャンセル要求があった場合例外をスローして終了
                cancelToken.ThrowIfCancellationRequested();
            }
            catch
            {
            }
            finally
            {
                // OnlineValue is true only when the whole project compared as Matched, and it is
                // set on every path, including the early return and swallowed exceptions.
                comparisonItem.OnlineValue = comparisonItem.OnlineComparisonCode == OnlineComparisonCode.Matched;
            }

            // The item is returned even after cancellation, so callers get a partially filled
            // result rather than an exception.
            return comparisonItem;
        }

        /// <summary>
        /// 宛先（オフライン）のNAとオンライン値を読み出し、NAを返す
        /// </summary>
        public async Task<NAComparisonItem> OnlineCompareAsync(SolmetorNA na, bool compareIOSize, ComparisonOptions comparisonOptions, CancellationToken cancelToken)
        {
            // Single-NA form of the comparison above: the steps run one after another, and unlike
            // the project form no OnlineValue is set on the result.
            var comparisonItem = new NAComparisonItem(na, compareIOSize);

            try
            {
                if (comparisonOptions.HasFlag(ComparisonOptions.Configuration))
                {
                    await CompareConfigurationAsync(comparisonItem, cancelToken);

                    // 機種違い・相違で引っかかったら終了
                    if (comparisonItem.OnlineComparisonCode != OnlineComparisonCode.Matched)
                    {
                        return comparisonItem;
                    }
                }

                if (comparisonOptions.HasFlag(ComparisonOptions.Parameter))
                {
                    await CompareParameterAsync(comparisonItem, cancelToken);
                }

                // キャンセル要求があった場合例外をスローして終了
                cancelToken.ThrowIfCancellationRequested();
            }
            catch
            {
            }

            return comparisonItem;
        }

        #endregion Comparison

        /// <summary>
        /// Runs asyncMethod for an NA, wrapping it with a borrowed port and a configuration check
        /// when the NA is not already communicating. A mismatch throws ConfigMismatchException
        /// before asyncMethod runs, and any exception reaches the caller only after the cleanup in
        /// finally.
        /// </summary>
        public async Task RunAsyncWithCheckConfiguration<T>(SolmetorNA na, bool compareIOSize, CancellationToken cancelToken, Func<T> asyncMethod)
            where T : Task
        {
            // Captured once before anything changes, so the finally block releases only a port
            // this call allocated, even if the NA's state changes while asyncMethod runs.
            var isCommunicating = na.IsCommunicating;

            try
            {
                if (!isCommunicating)
                {
                    // The NA's port is replaced by a fresh one; an NA without a comm bus is given
                    // null here.
                    na.SetCommPort(AllocateCommPort(na.CommBus));
                    var comparisonItem = new NAComparisonItem(na, compareIOSize);
                    await CompareConfigurationAsync(comparisonItem, cancelToken);

                    // 機種違い・相違で引っかかったら終了
                    if (comparisonItem.OnlineComparisonCode != OnlineComparisonCode.Matched)
                    {
                        // The borrowed port is still released by the finally block before this
                        // exception leaves the method.
                        throw new ConfigMismatchException(comparisonItem);
                    }
                }

                // When the NA was already communicating, asyncMethod runs on its existing port
                // with no check at all.
                await asyncMethod();
            }
            finally
            {
                if (!isCommunicating)
                {
                    // The client is released before the NA's port is cleared, the same order as in
                    // ReleaseCommPorts.
                    await ReleaseCommPortAsync(na.CommBus);
                    na.SetCommPort(null);
                }
            }
        }

        /// <summary>
        /// プロセスイメージ(出力)ダウンロード
        /// </summary>
        public async Task ProcessImageDownloadAsync(SolmetorNA na, CancellationToken cancelToken)
        {
            try
            {
                // Process image operations pass true for compareIOSize, while the parameter
                // operations below pass false.
                await RunAsyncWithCheckConfiguration(na, true, cancelToken, async () =>
                {
                    await na.ProcessImageWriteAsync(cancelToken, true);
                    return;
                });
            }
            catch (Exception e)
            {
                // Any failure, including a configuration mismatch or cancellation, marks the
                // process image offline and is logged before being rethrown.
                na.SetProcessImageOffline();

                LogService.This.AddLogWithException(CommManagerCode.ProcessImageDownloadFailed, e, na.DisplayName);
                throw;
            }
        }

        /// <summary>
        /// プロセスイメージ(入力)アップロード
        /// </summary>
        public async Task ProcessImageUploadAsync(SolmetorNA na, CancellationToken cancelToken)
        {
            try
            {
                await RunAsyncWithCheckConfiguration(na, true, cancelToken, async () =>
                {
                    await na.ProcessImageReadAsync(cancelToken, true);
                    return;
                });
            }
            catch (Exception e)
            {
                // Same failure handling as the download, with the upload log code.
                na.SetProcessImageOffline();

                LogService.This.AddLogWithException(CommManagerCode.ProcessImageUploadFailed, e, na.DisplayName);
                throw;
            }
        }

        /// <summary>
        /// パラメータダウンロード
        /// </summary>
        public async Task ParameterDownloadAsync(ISolmetorModule module, bool downloadIO, CancellationToken cancelToken)
        {
            try
            {
                // The NA is written first and then, if downloadIO is set, each IO slot in order,
                // all inside one check so a single port is borrowed for the whole sequence.
                if (module is SolmetorNA na)
                {
                    await RunAsyncWithCheckConfiguration(na, false, cancelToken, async () =>
                    {
                        await na.ParameterWriteAsync(cancelToken);
                        if (downloadIO)
                        {
                            foreach (var io in na.IOExpansionSlot)
                            {
                                await io.ParameterWriteAsync(cancelToken);
                            }
                        }
                        return;
                    });
                }
                else if (module is SolmetorIO io)
                {
                    // An IO module is handled through its parent NA, whose comm bus supplies the
                    // port and whose configuration is checked.
                    await RunAsyncWithCheckConfiguration(io.NA, false, cancelToken, async () =>
                    {
                        await io.ParameterWriteAsync(cancelToken);
                        return;
                    });
                }
            }
            catch (Exception e)
            {
                // A module that is neither an NA nor an IO does nothing and raises nothing; on
                // failure the module's parameters are marked offline, the error is logged and then
                // rethrown.
                module.SetParameterOffline();

                LogService.This.AddLogWithException(CommManagerCode.ParameterDownloadFailed, e, module.DisplayName);
                throw;
            }
        }

        /// <summary>
        /// パラメータアップロード
        /// </summary>
        public async Task ParameterUploadAsync(ISolmetorModule module, bool uploadIO, CancellationToken cancelToken)
        {
            try
            {
                if (module is SolmetorNA na)
                {
                    // Mirrors ParameterDownloadAsync with reads instead of writes: the NA first,
                    // then each IO slot when uploadIO is set.
                    await RunAsyncWithCheckConfiguration(na, false, cancelToken, async () =>
                    {
                        await na.ParameterReadAsync(cancelToken);
                        if (uploadIO)
                        {
                            foreach (var io in na.IOExpansionSlot)
                            {
                                await io.ParameterReadAsync(cancelToken);
                            }
                        }
                        return;
                    });
                }
                else if (module is SolmetorIO io)
                {
                    await RunAsyncWithCheckConfiguration(io.NA, false, cancelToken, async () =>
                    {
                        await io.ParameterReadAsync(cancelToken);
                        return;
                    });
                }
            }
            catch (Exception e)
            {
                module.SetParameterOffline();

                LogService.This.AddLogWithException(CommManagerCode.ParameterUploadFailed, e, module.DisplayName);
                throw;
            }
        }

        /// <summary>
        /// パラメータ照合
        /// </summary>
        public async Task ParameterCopyOnlineValueAsync(ISolmetorModule module, bool downloadIO, CancellationToken cancelToken)
        {
            try
            {
                if (module is SolmetorNA na)
                {
                    await RunAsyncWithCheckConfiguration(na, false, cancelToken, async () =>
                    {
                        // IsCommunicating is read inside the callback, after any borrowed port has
                        // been set, and that one value is passed to every module copied in this
                        // call.
                        var isCommunicating = na.IsCommunicating;
                        await na.ParameterCopyOnlineValueAsync(isCommunicating, cancelToken);
                        if (downloadIO)
                        {
                            foreach (var io in na.IOExpansionSlot)
                            {
                                await io.ParameterCopyOnlineValueAsync(isCommunicating, cancelToken);
                            }
                        }
                        return;
                    });
                }
                else if (module is SolmetorIO io)
                {
                    await RunAsyncWithCheckConfiguration(io.NA, false, cancelToken, async () =>
                    {
                        var isCommunicating = io.IsCommunicating;
                        await io.ParameterCopyOnlineValueAsync(isCommunicating, cancelToken);
                        return;
                    });
                }
            }
            catch (Exception e)
            {
                module.SetParameterOffline();

                LogService.This.AddLogWithException(CommManagerCode.ParameterCopyOnlineValueFailed, e, module.DisplayName);
                throw;
            }
        }

        /// <summary>
        /// プロセスイメージ照合
        /// </summary>
        public async Task ProcessImageCopyOnlineValueAsync(SolmetorNA na, CancellationToken cancelToken)
        {
            try
            {
                await RunAsyncWithCheckConfiguration(na, true, cancelToken, async () =>
                {
                    await na.ProcessImageCopyOnlineValueAsync(cancelToken);
                    return;
                });
            }
            catch (Exception e)
            {
                // Same failure handling as the other process image operations, with its own log
                // code.
                na.SetProcessImageOffline();
                LogService.This.AddLogWithException(CommManagerCode.ProcessImageCopyOnlineValueFailed, e, na.DisplayName);
                throw;
            }
        }

        /// <summary>
        /// オンラインパラメータ値リセットし、データベース・オフラインへ書き込む
        /// </summary>
        /// <param name="commParam">The comm parameter.</param>
        private async Task ParameterSynchronizeResetAsync(ICommParam commParam, CancellationToken cancelToken)
        {
            // Null or non-editable parameters are skipped without error, and exceptions from the
            // reset or the write propagate to the public overload, which logs them.
            if (commParam is not null && commParam.IsEditable)
            {
                // 同期前の値を保持
                // ここでは同期プロジェクトのパラメータは持っていないので期待値は同期
                // プロジェクトに現在登録されている値となる
                var beforeSynchronizeValue = commParam.ProjectRawValue;

                // eCatManager・SoEの解消
                SolutionManager.This.ParameterResetProjectValue(commParam);

                // 同期プロジェクトの値に変更されたらDataSource操作時にミスマッチが発生しConvertxxxExceptionが発生して切断できない。
                // 同期値書き込みで起き得るエラーは無視して続行
                await commParam.SynchronizationWriteAsync(beforeSynchronizeValue, cancelToken);
            }
        }

        /// <summary>
        /// オンラインパラメータ値を同期
        /// </summary>
        /// <param name="commParam">The comm parameter.</param>
        /// <param name="oldValue">同期前の値を保持</param>
        public async Task ParameterSynchronizeAsync(ICommParam commParam, object oldValue, CancellationToken cancelToken)
        {
            if (commParam is not null)
            {
                // Null parameters are ignored; a failed write is only logged under the parameter's
                // name and not rethrown, and since every exception is caught, cancellation is
                // logged the same way.
                try
                {
                    await commParam.SynchronizationWriteAsync(oldValue, cancelToken);
                }
                catch (Exception e)
                {
                    // ここでの例外発生は継続するが、実行ログにはNG記録しておく
                    // 機器へのSynchroTimeのWriteが失敗した場合はここに来る

                    // オンライン同期中にエラーが続き2000ダイアログ表示が連投されてシャットダウンもスタートも不可
                    LogService.This.AddLogWithException(CommManagerCode.ParameterSynchronizeFailed, e, commParam.Name);
                }
            }
        }

        /// <summary>
        /// オンラインパラメータ値リセットし、データベース・オフラインへ書き込む
        /// </summary>
        /// <param name="target">The target.</param>
        public async Task ParameterSynchronizeResetAsync(object target, CancellationToken cancelToken)
        {
            // NAやIOやパラメータ以外に対象外のプロパティがもしあったりしたら
            // このメソッドでハンドリング出来ない
            // 今は対象オブジェクトから見つかるパラメータ全てがオフラインでリセットされるイメージ
            try
            {
                // For an NA each top-level parameter is reset in turn, and the first exception
                // stops the rest; for an IO only its Parameters object is passed, once.
                if (target is SolmetorNA na)
                {
                    foreach (var comParam in na.Parameters)
                    {
                        await ParameterSynchronizeResetAsync(comParam, cancelToken);
                    }
                }
                else if (target is SolmetorIO io)
                {
                    if (io.Parameters is not null)
                    {
                        await ParameterSynchronizeResetAsync(io.Parameters, cancelToken);
                    }
                }
                else if (target is ICommParam param)
                {
                    await ParameterSynchronizeResetAsync(param, cancelToken);
                }

                // Cancellation is checked only after all resets; like any other exception it is
                // then logged, with the target object as the log argument, and not rethrown.
                cancelToken.ThrowIfCancellationRequested();
            }
            catch (Exception e)
            {
                LogService.This.AddLogWithException(CommManagerCode.ParameterSynchronizeFailed, e, target);
            }
        }

        /// <summary>
        /// セットアップ画面のフォワードスキャン
        /// </summary>
        public async Task<ScanResult> AutoScanAsync(ScanOptions scanOption, CancellationToken cancelToken, IProgress<float> progress)
        {
            // Interfaces are added per flag; with neither TCP nor Serial set the result is empty,
            // WhenAll completes at once, and the empty result is returned after progress 100 is
            // reported.
            var scanResult = new ScanResult();

            if (scanOption.HasFlag(ScanOptions.TCP))
            {
                scanResult.Add(new TcpScanInterface(NetworkConfig.TCP_SCAN_TIME, NetworkConfig.SOLMETOR_UDP_LOCAL_PORT, NetworkConfig.SOLMETOR_UDP_REMOTE_PORT));
            }

            if (scanOption.HasFlag(ScanOptions.Serial))
            {
                var serialScanSetting = ServiceLocator.Current.GetInstance<SerialScanSettingViewModel>();
                scanResult.Add(new SerialScanInterface(serialScanSetting));
            }

            // ScanProgress reports a fraction that is scaled to percent and capped, so 0.5 reports
            // 50 and 1.2 reports 100.
            var scanProgress = new ScanProgress(scanResult,
                p => progress.Report(Math.Min(p * 100f, 100f)));

            // The TCP and serial scans run concurrently and both report through the shared
            // scanProgress.
            await Task.WhenAll(scanResult.Select(x => x.ScanAsync(scanProgress, cancelToken)));
            // If cancellation was requested by the time the scans finish, null is returned and the
            // final 100 report is skipped.
            if (!cancelToken.IsCancellationRequested)
            {
                progress.Report(100);
                return scanResult;
            }
            return null;
        }

        /// <summary>
        /// シリアル通信時にネットワークアダプタを再起動
        /// </summary>
        public async Task RestartNetworkAdapterAsync(SolmetorNA na, CancellationToken cancelToken)
        {
            // Writes the value 0 with RestartCommInfo over the NA's current port; no port is
            // allocated here, so the NA must already hold one.
            await na.CommPort.WriteAsync(RestartCommInfo, 0, cancelToken);
        }

        /// <summary>
        /// IPアドレス変更
        /// </summary>
        public async Task ChangeIPAddressAsync(SolmetorNA na, IPAddress ipAddress, CancellationToken cancelToken)
        {
            // GetAddressBytes gives 4 bytes for IPv4 and 16 for IPv6, and they are written
            // unchanged as the online value of the NA's IP address parameter.
            var ADDR = ipAddress.GetAddressBytes();
            await na.IPAddressCommParam.WriteOnlineValueAsync(ADDR, cancelToken);
        }

        #endregion methods
    }
}
