/*
 * Runs one full update pass for a desktop application. It waits for the running process to exit
 * (killing it after a timeout), clears any old backup, fetches the vendor's file manifest, and
 * hashes local files to find the ones that differ. It then copies those files to a backup folder
 * and downloads replacements with up to eight parallel requests. Only the app part or data part
 * whose current version is behind the latest is touched; a null list means that part is skipped at
 * every stage. A failure after the backup exists triggers a restore that also deletes folders the
 * downloads created. Whatever happens, the backup folder is removed and the application is
 * relaunched with any error text, while progress, status and cancellability reach the UI as
 * messenger messages.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoUpdater.Client.Managers;
using AutoUpdater.Client.Messages;
using AutoUpdater.Client.Utilities;
using IOGuide2.AutoUpdater.Common;
using IOGuide2.AutoUpdater.Common.Extensions;
using IOGuide2.AutoUpdater.Common.Model;
using IOGuide2.AutoUpdater.Common.Utilities;
using log4net;

namespace AutoUpdater.Client.Model
{
    public class Updater
    {
        /// <summary>
        /// At most this many file downloads run at once; UpdateFileAsync enforces it with a
        /// semaphore.
        /// </summary>
        private const int MAX_CONCURRENT_DOWNLOAD = 8;
        /// <summary>
        /// Milliseconds to wait for the running application to exit on its own before it is killed.
        /// </summary>
        private const int PROCESS_CLOSE_TIMEOUT = 5000;
        /// <summary>
        /// Folder created under UpdatePath; DeleteBackupAsync removes it both before and after
        /// every update.
        /// </summary>
        private const string BACKUP_FOLDER_NAME = "~#backup";
        /// <summary>
        /// Lets Directory.GetFiles match every backup file, with or without an extension, so all of
        /// them are counted and deleted.
        /// </summary>
        private const string ALL_FILES_SEARCH_PATTERN = "*.*";
        private static readonly ILog s_logger = LogManager.GetLogger(typeof(Updater));

        /// <summary>
        /// Single client for the configured server URL, shared by the manifest requests and all
        /// parallel file downloads.
        /// </summary>
        private readonly AutoUpdateClient _autoUpdateClient;

        public AutoUpdaterCommandLine CommandLine { get; }

        public string Vendor => this.CommandLine.Vendor;

        public string UpdatePath => this.CommandLine.UpdatePath;

        public string AppName => Path.GetFileNameWithoutExtension(AppFileName);

        public string AppFileName => this.CommandLine.AppFileName;

        /// <summary>
        /// Same as UpdatePath; app-file paths from the manifest are resolved against it.
        /// </summary>
        public string AppDirectory { get; }

        public string DataDirectory { get; }

        public string BackupDirectory { get; }

        public string AppBackupDirectory { get; }

        public string DataBackupDirectory { get; }

        public Version AppCurrentVersion => this.CommandLine.AppCurrentVersion;
        public Version DataCurrentVersion => this.CommandLine.DataCurrentVersion;
        public Version AppLatestVersion => this.CommandLine.AppLatestVersion;
        public Version DataLatestVersion => this.CommandLine.DataLatestVersion;

        public Updater(AutoUpdaterCommandLine commandLine)
        {
            // Every other path and version below is read from the command line, so a null one is
            // rejected at once.
            this.CommandLine = commandLine ?? throw new ArgumentNullException(nameof(commandLine));
            this.AppDirectory = this.UpdatePath;
            // Data files are resolved against a location derived from UpdatePath by
            // FilePathUtility, while app files sit directly in UpdatePath.
            this.DataDirectory = FilePathUtility.GetDataAbsolutePath(this.UpdatePath);
            // The backup tree lives inside the install folder, e.g. UpdatePath C:\App gives
            // C:\App\~#backup.
            this.BackupDirectory = Path.Combine(this.UpdatePath, BACKUP_FOLDER_NAME);
            // App and data backup roots are derived from the backup root with FilePathUtility
            // helpers, so each backed-up set has its own directory to be restored from.
            this.AppBackupDirectory = FilePathUtility.GetAppAbsolutePath(this.BackupDirectory);
            this.DataBackupDirectory = FilePathUtility.GetDataAbsolutePath(this.BackupDirectory);
            this._autoUpdateClient = new AutoUpdateClient(this.CommandLine.ServerURL);
        }

        /// <summary>
        /// Stages run strictly in order, each using the previous one's result: close app, clear
        /// stale backup, fetch manifest, compute deltas, back them up, download. Failures before
        /// the download stage go to the outer handlers and nothing is restored; failures during it
        /// reach the inner handler, which restores. updateError stays null only when no exception
        /// occurred, and it is passed to the relaunched app.
        /// </summary>
        public async Task UpdateAsync(CancellationToken cancelToken)
        {
            string updateError = null;
            try
            {
                // Runs first so the application process is no longer running when its files are
                // hashed, copied and replaced.
                await CloseAppProcessAsync(this.CommandLine.ProcessId, PROCESS_CLOSE_TIMEOUT, cancelToken);

                // Removes a backup left by an earlier run so the new backup holds only this run's
                // files; cancellation is still honoured here.
                await DeleteBackupAsync(cancelToken);

                (string query, var appFiles, var dataFiles) = await RetrieveFilesAsync(AppLatestVersion, DataLatestVersion, cancelToken);

                // From here on progress is reported as counts, so the indeterminate state set
                // while closing the app is switched off.
                SetIndeterminateMessage.Send(false);
                (var appDeltaFiles, var dataDeltaFiles) = await GetDeltaFilesAsync(appFiles, dataFiles, cancelToken);

                (var appBackupFiles, var dataBackupFiles) = await CreateBackupAsync(appDeltaFiles, dataDeltaFiles, cancelToken);

                // Filled during download and read by RestoreBackupAsync; declared outside the
                // inner try so the catch still sees what was created before the failure.
                var createdFolders = new List<string>();
                try
                {
                    // Both lists are null only when neither the app nor the data version is
                    // behind. A part that is behind but has no changed files yields an empty list,
                    // not null, and so does not reach this branch. The thrown message goes through
                    // the inner handler like any other failure.
                    if (appDeltaFiles == null && dataDeltaFiles == null)
                    {
                        throw new Exception(LocalizationManager.This["NoUpdatesAvailable"]);
                    }

                    // A key is built for both parts even when one part's list is null;
                    // UpdateFilesAsync then skips that part.
                    var appKey = FilePathUtility.GetObjectKey(Vendor, UpdateType.App, AppLatestVersion);
                    var dataKey = FilePathUtility.GetObjectKey(Vendor, UpdateType.Data, DataLatestVersion);
                    await UpdateFilesAsync(query, appKey, appDeltaFiles, dataKey, dataDeltaFiles, createdFolders, cancelToken);

                    // Checked again because a cancellation requested after the last download
                    // finished raises no exception; in that case the files are updated but no
                    // completion entry is logged.
                    if (!cancelToken.IsCancellationRequested)
                    {
                        AddUpdatedLog(AppLatestVersion, DataLatestVersion);
                    }
                }
                catch (Exception ex)
                {
                    // Cancellation shows a fixed localized text; any other failure shows the
                    // localized wrapper text of the stage with its inner exceptions' text, so the
                    // cause reaches the relaunched app.
                    updateError = ex is OperationCanceledException
                        ? LocalizationManager.This["UpdateCanceled"]
                        : MessageBoxUtility.GetMessageWithInnerException(ex);
                    // ShowError blocks until the box is dismissed, so restoration starts only
                    // after the user acknowledges the message.
                    MessageBoxUtility.ShowError(s_logger, updateError + "\n" + LocalizationManager.This["StartingBackupRestoration"], ex);

                    // Cancel is disabled before restoring because RestoreBackupAsync takes no
                    // token and runs to the end.
                    SetCancellableMessage.Send(false);
                    // If the restore itself throws, the outer Exception handler reports it and the
                    // finally block still runs.
                    await RestoreBackupAsync(createdFolders, appBackupFiles, dataBackupFiles);
                }
            }
            catch (OperationCanceledException)
            {
                // Reached when cancellation happens before the download stage, e.g. while waiting
                // for the app to close or while hashing files; nothing has been replaced, so no
                // restore is attempted.
                updateError = LocalizationManager.This["UpdateCanceled"];
                MessageBoxUtility.ShowWarning(s_logger, LocalizationManager.This["UpdateCanceled"]);
            }
            catch (Exception ex)
            {
                // Stage failures arrive wrapped in a localized stage message, so the inner
                // exception's text is appended to show what actually failed.
                updateError = MessageBoxUtility.GetMessageWithInnerException(ex);
                MessageBoxUtility.ShowError(s_logger, updateError, ex);
            }
            finally
            {
                // Runs on every path, including success. The backup is deleted with
                // CancellationToken.None so a cancelled update still cleans up, and then the app
                // is relaunched.
                SetCancellableMessage.Send(false);
                await DeleteBackupAsync(CancellationToken.None);
                // If deleting the backup throws, this launch is skipped and the exception leaves
                // UpdateAsync.
                LaunchApp(updateError);
            }
        }

        /// <summary>
        /// Writes one info entry per part whose version actually rose, e.g. app 1.2 to 1.3 logs the
        /// app line while data 5.0 to 5.0 logs nothing.
        /// </summary>
        private void AddUpdatedLog(Version appLatestVersion, Version dataLatestVersion)
        {
            if (this.AppCurrentVersion < appLatestVersion)
            {
                s_logger.Info(string.Format(LocalizationManager.This["UpdateCompleted"], UpdateType.App, this.AppCurrentVersion, appLatestVersion));
            }

            if (this.DataCurrentVersion < dataLatestVersion)
            {
                s_logger.Info(string.Format(LocalizationManager.This["UpdateCompleted"], UpdateType.Data, this.DataCurrentVersion, dataLatestVersion));
            }
        }

        /// <summary>
        /// Waits up to timeout milliseconds for the process named on the command line to exit, then
        /// kills it if it is still running. Any error other than cancellation is swallowed, so a
        /// process that has already ended and cannot be found by id does not stop the update.
        /// </summary>
        private async Task CloseAppProcessAsync(int processId, int timeout, CancellationToken cancelToken)
        {
            try
            {
                // Cancel is disabled while the process is looked up and is re-enabled in finally,
                // whatever the outcome.
                SetCancellableMessage.Send(false);
                SetIndeterminateMessage.Send(true);
                StatusUpdateMessage.Send(string.Format(LocalizationManager.This["Closing"], this.AppName));

                using (var appProcess = Process.GetProcessById(processId))
                {
                    if (appProcess != null)
                    {
                        // WaitForExitAsync completes normally on exit, timeout or cancellation
                        // alike, so the next two checks tell those cases apart.
                        await appProcess.WaitForExitAsync(timeout, cancelToken);

                        // Turns a cancellation during the wait into OperationCanceledException,
                        // which the first catch below rethrows instead of swallowing.
                        cancelToken.ThrowIfCancellationRequested();

                        // Still running here means the timeout elapsed, i.e. 5000 ms with the
                        // value passed by UpdateAsync.
                        if (!appProcess.HasExited)
                        {
                            appProcess.Kill();
                            appProcess.Dispose();
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch
            {
                // ignored
            }
            finally
            {
                SetCancellableMessage.Send(true);
            }
        }

        /// <summary>
        /// Starts AppFileName from UpdatePath with a command line carrying the error text (null on
        /// success) and a flag marking it as launched by the updater. The versions passed are the
        /// current ones from this run's command line, not the latest. A start failure is rethrown
        /// with a localized message naming the app, and since this is called from a finally block
        /// it leaves UpdateAsync.
        /// </summary>
        private void LaunchApp(string updateError)
        {
            try
            {
                SetIndeterminateMessage.Send(true);
                StatusUpdateMessage.Send(string.Format(LocalizationManager.This["Launching"], this.AppName));

                var commandLine = new IOGuide2CommandLine
                {
                    UpdateError = updateError,
                    LaunchedByAutoUpdater = true,
                    AppVersion = this.CommandLine.AppCurrentVersion,
                    DataVersion = this.CommandLine.DataCurrentVersion
                };

                var proccess = new Process
                {
                    StartInfo =
                    {
                        FileName = Path.Combine(this.UpdatePath, this.AppFileName),
                        Arguments = commandLine.ToString()
                    }
                };
                proccess.Start();
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(LocalizationManager.This["LaunchingError"], this.AppName), ex);
            }
        }

        /// <summary>
        /// Fetches the vendor's manifest and its last-modified time. The time becomes the query
        /// sent with every file download, formatted with the round-trip "o" pattern and URL-escaped
        /// so characters such as ':' and '+' survive. A part's list is returned only when its
        /// current version is below the latest; otherwise it is null and every later stage skips
        /// that part.
        /// </summary>
        private async Task<(string query, List<HashedFile> appFiles, List<HashedFile> dataFiles)> RetrieveFilesAsync(Version appLatestVersion, Version dataLatestVersion, CancellationToken cancelToken)
        {
            string query;
            try
            {
                List<HashedFile> appFiles = null, dataFiles = null;

                StatusUpdateMessage.Send(LocalizationManager.This["RetrievingFileManifest"]);
                var key = FileManifest.GetManifestKey(this.Vendor);
                var fileManifest = await this._autoUpdateClient.RequestManifest<FileManifest>(key, cancelToken);
                var lastModified = await this._autoUpdateClient.GetLastModifiedAsync(key, cancelToken);
                query = $"timestamp={Uri.EscapeDataString(lastModified.ToString("o"))}";

                if (AppCurrentVersion < appLatestVersion)
                {
                    appFiles = fileManifest.AppFiles;
                }

                if (DataCurrentVersion < dataLatestVersion)
                {
                    dataFiles = fileManifest.DataFiles;
                }

                return (query, appFiles, dataFiles);
            }
            catch (Exception ex)
            {
                // Every stage method's catch does this: if the user cancelled, an
                // OperationCanceledException replaces the wrapped error, so UpdateAsync reports a
                // cancellation rather than a failure.
                cancelToken.ThrowIfCancellationRequested();
                throw new Exception(LocalizationManager.This["RetrievingFileManifestError"], ex);
            }
        }

        /// <summary>
        /// Runs the hash check for app files, then data files, resetting progress to zero over each
        /// part's count. A null input gives a null output for that part; a non-null input gives a
        /// list, possibly empty.
        /// </summary>
        private async Task<(List<HashedFile> appFiles, List<HashedFile> dataFiles)> GetDeltaFilesAsync(List<HashedFile> appFiles, List<HashedFile> dataFiles, CancellationToken cancelToken)
        {
            try
            {
                List<HashedFile> appDeltaFiles = null, dataDeltaFiles = null;

                if (appFiles != null)
                {
                    StatusUpdateMessage.Send(LocalizationManager.This["CheckingAppFiles"]);
                    ProgressUpdateMessage.Send(0, appFiles.Count);
                    appDeltaFiles = await GetDeltaFilesAsync(appFiles, this.AppDirectory, cancelToken);
                }

                if (dataFiles != null)
                {
                    StatusUpdateMessage.Send(LocalizationManager.This["CheckingDataFiles"]);
                    ProgressUpdateMessage.Send(0, dataFiles.Count);
                    dataDeltaFiles = await GetDeltaFilesAsync(dataFiles, this.DataDirectory, cancelToken);
                }

                return (appDeltaFiles, dataDeltaFiles);
            }
            catch (Exception ex)
            {
                cancelToken.ThrowIfCancellationRequested();
                throw new Exception(LocalizationManager.This["CheckingFilesError"], ex);
            }
        }

        /// <summary>
        /// Backs up each part's changed files into that part's backup directory; the returned lists
        /// are exactly what RestoreBackupAsync later walks, so a part left null here is never
        /// restored.
        /// </summary>
        private async Task<(List<HashedFile> appFiles, List<HashedFile> dataFiles)> CreateBackupAsync(List<HashedFile> appFiles, List<HashedFile> dataFiles, CancellationToken cancelToken)
        {
            try
            {
                List<HashedFile> appBackupFiles = null, dataBackupFiles = null;

                if (appFiles != null)
                {
                    StatusUpdateMessage.Send(LocalizationManager.This["CreatingAppBackupFiles"]);
                    ProgressUpdateMessage.Send(0, appFiles.Count);
                    appBackupFiles = await CreateBackupFilesAsync(this.AppDirectory, this.AppBackupDirectory, appFiles, cancelToken);
                }

                if (dataFiles != null)
                {
                    StatusUpdateMessage.Send(LocalizationManager.This["CreatingDataBackupFiles"]);
                    ProgressUpdateMessage.Send(0, dataFiles.Count);
                    dataBackupFiles = await CreateBackupFilesAsync(this.DataDirectory, this.DataBackupDirectory, dataFiles, cancelToken);
                }

                return (appBackupFiles, dataBackupFiles);
            }
            catch (Exception ex)
            {
                cancelToken.ThrowIfCancellationRequested();
                throw new Exception(LocalizationManager.This["CreatingBackupFilesError"], ex);
            }
        }

        /// <summary>
        /// Downloads app files before data files, each part with up to MAX_CONCURRENT_DOWNLOAD
        /// parallel requests, all using the same query and that part's object key.
        /// </summary>
        private async Task UpdateFilesAsync(string query, string appKey, List<HashedFile> appFiles, string dataKey, List<HashedFile> dataFiles, List<string> createdFolders, CancellationToken cancelToken)
        {
            try
            {
                if (appFiles != null)
                {
                    StatusUpdateMessage.Send(LocalizationManager.This["UpdatingAppFiles"]);
                    ProgressUpdateMessage.Send(0, appFiles.Count);
                    await UpdateFileAsync(query, appKey, this.AppDirectory, appFiles, createdFolders, cancelToken, MAX_CONCURRENT_DOWNLOAD);
                }

                if (dataFiles != null)
                {
                    StatusUpdateMessage.Send(LocalizationManager.This["UpdatingDataFiles"]);
                    ProgressUpdateMessage.Send(0, dataFiles.Count);
                    await UpdateFileAsync(query, dataKey, this.DataDirectory, dataFiles, createdFolders, cancelToken, MAX_CONCURRENT_DOWNLOAD);
                }
            }
            catch (Exception ex)
            {
                cancelToken.ThrowIfCancellationRequested();
                throw new Exception(LocalizationManager.This["UpdatingFilesError"], ex);
            }
        }

        /// <summary>
        /// Deletes files one by one so progress can be reported per file, then removes the whole
        /// tree, including empty folders. Does nothing when no backup folder exists.
        /// </summary>
        private async Task DeleteBackupAsync(CancellationToken cancelToken)
        {
            try
            {
                if (Directory.Exists(this.BackupDirectory))
                {
                    var backupFiles = Directory.GetFiles(this.BackupDirectory, ALL_FILES_SEARCH_PATTERN, SearchOption.AllDirectories);
                    int max = backupFiles.Length;

                    StatusUpdateMessage.Send(LocalizationManager.This["DeletingBackupFiles"]);
                    ProgressUpdateMessage.Send(0, max);

                    for (int i = 0; i < max; i++)
                    {
                        cancelToken.ThrowIfCancellationRequested();

                        await FileUtility.TryDeleteFileAsync(backupFiles[i], cancelToken);
                        ProgressUpdateMessage.Send(i + 1, max);
                    }

                    // This recursive delete throws if anything that cannot be removed is still
                    // there, and the catch wraps that failure in a localized error.
                    Directory.Delete(this.BackupDirectory, true);
                }
            }
            catch (Exception ex)
            {
                cancelToken.ThrowIfCancellationRequested();
                throw new Exception(LocalizationManager.This["DeletingBackupFilesError"], ex);
            }
        }

        /// <summary>
        /// Puts back every file recorded in the backup lists, then removes the folders recorded
        /// during download. It takes no token, so once started it cannot be cancelled; any failure
        /// is wrapped in a localized restore error.
        /// </summary>
        private async Task RestoreBackupAsync(List<string> createdFolders, List<HashedFile> appBackupFiles, List<HashedFile> dataBackupFiles)
        {
            try
            {
                HeaderUpdateMessage.Send(LocalizationManager.This["BackupRestorationInProgress"]);

                if (appBackupFiles != null)
                {
                    StatusUpdateMessage.Send(LocalizationManager.This["RestoringAppBackupFiles"]);
                    ProgressUpdateMessage.Send(0, appBackupFiles.Count);
                    await RestoreFilesAync(this.AppDirectory, this.AppBackupDirectory, appBackupFiles);
                }

                if (dataBackupFiles != null)
                {
                    StatusUpdateMessage.Send(LocalizationManager.This["RestoringDataBackupFiles"]);
                    ProgressUpdateMessage.Send(0, dataBackupFiles.Count);
                    await RestoreFilesAync(this.DataDirectory, this.DataBackupDirectory, dataBackupFiles);
                }

                if (createdFolders.Any())
                {
                    StatusUpdateMessage.Send(LocalizationManager.This["DeletingCreatedFolders"]);
                    DeleteCreatedFolders(createdFolders);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(LocalizationManager.This["RestoringBackupError"], ex);
            }
        }

        /// <summary>
        /// Each folder is deleted recursively. The Exists check skips an entry already removed with
        /// an earlier one, e.g. a\b after a was deleted, and progress counts every entry either
        /// way.
        /// </summary>
        private void DeleteCreatedFolders(List<string> createdFolders)
        {
            int max = createdFolders.Count;
            for (int i = 0; i < max; i++)
            {
                var createdFolder = createdFolders[i];
                if (Directory.Exists(createdFolder))
                {
                    Directory.Delete(createdFolder, true);
                }

                ProgressUpdateMessage.Send(i + 1, max);
            }
        }

        /// <summary>
        /// Checks files one at a time in manifest order and keeps those that CheckDeltaUpdate
        /// flags, reporting progress after each, e.g. 3 of 40. Cancellation is checked before each
        /// file, so it takes effect between hashes.
        /// </summary>
        private async Task<List<HashedFile>> GetDeltaFilesAsync(List<HashedFile> files, string baseDirectory, CancellationToken cancelToken)
        {
            var deltaFiles = new List<HashedFile>();

            int max = files.Count;
            int i = 0;
            while (i < max)
            {
                cancelToken.ThrowIfCancellationRequested();

                var file = files[i];
                if (await CheckDeltaUpdate(baseDirectory, file, cancelToken))
                {
                    deltaFiles.Add(file);
                }
                ProgressUpdateMessage.Send(i + 1, max);

                i++;
            }

            return deltaFiles;
        }

        /// <summary>
        /// Returns false only when the local file exists and its hash matches the manifest hash
        /// byte for byte. A manifest path that resolves outside baseDirectory throws from
        /// CombineWithinDirectory instead.
        /// </summary>
        private async Task<bool> CheckDeltaUpdate(string baseDirectory, HashedFile hashedFile, CancellationToken cancelToken)
        {
            //Files that not extist should always be updated
            var filePath = CombineWithinDirectory(baseDirectory, hashedFile.FilePath);
            if (File.Exists(filePath))
            {
                using (var localStream = await FileUtility.GetFileStreamAsync(filePath, FileMode.Open, FileAccess.Read, FileShare.Read, cancelToken))
                {
                    byte[] localHash = HashUtility.ComputeHash(localStream);
                    if (hashedFile.Hash.SequenceEqual(localHash))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Resolves relativePath against baseDirectory and throws if the result lies outside it.
        /// The base gets exactly one trailing separator, so a sibling with a longer name fails:
        /// base C:\App with ..\AppX\a.dll resolves to C:\AppX\a.dll, which does not start with
        /// C:\App\ and is rejected. An empty base means the current directory, and the prefix test
        /// ignores case.
        /// </summary>
        private static string CombineWithinDirectory(string baseDirectory, string relativePath)
        {
            var fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseDirectory) ? "." : baseDirectory)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(Path.Combine(fullBase, relativePath));
            if (!fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException($"The file path '{relativePath}' is outside of the directory '{baseDirectory}'.");
            }

            return fullPath;
        }

        /// <summary>
        /// Downloads in parallel, at most maxConcurrentDownload at a time: the loop takes a
        /// semaphore slot before starting each task, and the task frees it when done. The first
        /// failing download cancels failureCts, which through the linked token stops the loop and
        /// ends the other downloads quietly; Task.WhenAll then rethrows the failure. A user
        /// cancellation ends downloads the same quiet way, so the final check turns it into
        /// OperationCanceledException.
        /// </summary>
        private async Task UpdateFileAsync(string query, string baseUri, string baseDirectory, List<HashedFile> files, List<string> createdFolders, CancellationToken cancelToken, int maxConcurrentDownload = MAX_CONCURRENT_DOWNLOAD)
        {
            var downloadTasks = new List<Task>();
            var semaphore = new SemaphoreSlim(maxConcurrentDownload);
            int max = files.Count;
            int count = 0;

            var failureCts = new CancellationTokenSource();
            try
            {
                using (var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(cancelToken, failureCts.Token))
                {
                    var linkedToken = linkedCts.Token;

                    foreach (var hashedFile in files)
                    {
                        if (linkedCts.IsCancellationRequested) break;

                        // If the linked token fires while waiting for a slot, no more downloads
                        // start, and the running ones are still awaited below.
                        try
                        {
                            await semaphore.WaitAsync(linkedToken);
                        }
                        catch (OperationCanceledException)
                        {
                            break;
                        }

                        downloadTasks.Add(Task.Run(async () =>
                        {
                            try
                            {
                                await this._autoUpdateClient.RequestFileAsync(query, baseUri, baseDirectory, hashedFile, createdFolders, linkedToken);
                                // count is shared by concurrent tasks, so Interlocked gives each
                                // completion its own number, e.g. 1 to 40 in whatever order
                                // downloads finish.
                                ProgressUpdateMessage.Send(Interlocked.Increment(ref count), max);
                            }
                            catch (OperationCanceledException)
                            {
                                // A cancelled download counts as neither success nor failure; the
                                // cause is reported by the failing task or by the token check
                                // after WhenAll.
                                return;
                            }
                            catch
                            {
                                // Stops the remaining downloads before rethrowing, so one failure
                                // ends the whole part.
                                failureCts.Cancel();
                                throw;
                            }
                            finally
                            {
                                // Runs on every outcome, so a failed or cancelled download still
                                // frees its slot.
                                semaphore.Release();
                            }
                        }));
                    }

                    await Task.WhenAll(downloadTasks);
                }
            }
            finally
            {
                failureCts?.Dispose();
            }

            cancelToken.ThrowIfCancellationRequested();
        }

        /// <summary>
        /// Copies each changed file that exists locally to the same relative path under
        /// backupDirectory. Every file is added to the result whether or not it was copied, so a
        /// missing backup copy later tells RestoreFilesAync the file was new.
        /// </summary>
        private async Task<List<HashedFile>> CreateBackupFilesAsync(string baseDirectory, string backupDirectory, List<HashedFile> files, CancellationToken cancelToken)
        {
            var backupFiles = new List<HashedFile>();
            DirectoryUtility.EnsureFileDirectoryExists(backupDirectory, true);

            int max = files.Count;
            int i = 0;
            while (i < max)
            {
                cancelToken.ThrowIfCancellationRequested();

                var file = files[i];
                var filePath = CombineWithinDirectory(baseDirectory, file.FilePath);
                var backupFilePath = CombineWithinDirectory(backupDirectory, file.FilePath);

                if (File.Exists(filePath))
                {
                    await FileUtility.TryCopyFileAsync(filePath, backupFilePath, cancelToken);
                }

                backupFiles.Add(file);

                ProgressUpdateMessage.Send(i + 1, max);

                i++;
            }

            return backupFiles;
        }

        /// <summary>
        /// For each recorded entry, copies the backup over the live file. With no backup copy, the
        /// file did not exist before the update, so any downloaded version is deleted.
        /// CancellationToken.None is used throughout so a restore cannot be cut short.
        /// </summary>
        private async Task RestoreFilesAync(string baseDirectory, string backupDirectory, List<HashedFile> backupFiles)
        {
            int max = backupFiles.Count;
            int i = 0;
            while (i < max)
            {
                var file = backupFiles[i];
                var filePath = CombineWithinDirectory(baseDirectory, file.FilePath);
                var backupFilePath = CombineWithinDirectory(backupDirectory, file.FilePath);

                if (File.Exists(backupFilePath))
                {
                    await FileUtility.TryCopyFileAsync(backupFilePath, filePath, CancellationToken.None);
                }
                else if (File.Exists(filePath))
                {
                    await FileUtility.TryDeleteFileAsync(filePath, CancellationToken.None);
                }

                ProgressUpdateMessage.Send(i + 1, max);

                i++;
            }
        }
    }
}
