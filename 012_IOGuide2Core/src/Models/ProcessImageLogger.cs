/*
 * Records the live input and output values of one I/O module to a CSV file. Log builds a row from
 * the current values on the caller's thread and queues it. A background task started by the
 * constructor writes the header, then drains the queue to the file every 100 ms. Dispose cancels
 * that task and waits for a last drain and the file close, so rows logged before Dispose still
 * reach the file.
 */
using Common.SolmetorParam;
using IOGuide2.AutoUpdater.Common.Utilities;
using IOGuide2.Core.Extensions;
using IOGuide2.Core.Services;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace IOGuide2.Core.Models
{
    public class ProcessImageLogger : IDisposable
    {
        public const string Extension = ".csv";
        private const int LoggingInterval = 100;

        private readonly ILogService _logService;
        /// <summary>
        /// Shared by Log callers and the writer task, which run on different threads, so it must be
        /// a concurrent queue.
        /// </summary>
        private readonly ConcurrentQueue<string> _queue = new ConcurrentQueue<string>();
        private readonly Task _writeTask;
        private readonly CancellationTokenSource _cts;

        private readonly IEnumerable<ICommParam> _inputs;
        private readonly IEnumerable<ICommParam> _outputs;

        public SolmetorIO IO { get; }

        public string FilePath { get; }

        public ProcessImageLogger(ILogService logService, SolmetorIO io, string filePath)
        {
            _logService = logService ?? throw new ArgumentNullException(nameof(logService));
            IO = io ?? throw new ArgumentNullException(nameof(io));
            FilePath = filePath;

            // These queries fix the column order for both the header and every row. Each stays
            // null when the IO has no Input or Output, and OfType drops nodes that are not
            // ICommParam.
            _inputs = IO.Input?.Children?.Flatten(x => x.Children).OfType<ICommParam>();
            _outputs = IO.Output?.Children?.Flatten(x => x.Children).OfType<ICommParam>();

            _cts = new CancellationTokenSource();
            _writeTask = Task.Run(ProcessQueue);
        }

        public void Log(string timestamp)
        {
            // Values are read now, so each row is a snapshot taken at Log time even though it is
            // written later.
            _queue.Enqueue(string.Join(",", GetValues(timestamp)));
        }

        private IEnumerable<string> GetHeaders()
        {
            var result = new List<string> { "Timestamp" };
            if (_inputs != null) result.AddRange(_inputs.Select(x => x.Name));
            if (_outputs != null) result.AddRange(_outputs.Select(x => x.Name));
            return result.Select(x => x.ToCsvField());
        }

        private IEnumerable<string> GetValues(string timestamp)
        {
            var result = new List<string> { timestamp };
            if (_inputs != null) result.AddRange(_inputs.Select(x => x.GetUnitValue()));
            if (_outputs != null) result.AddRange(_outputs.Select(x => x.GetUnitValue()));
            return result.Select(x => x.ToCsvField());
        }

        private void WriteValues(StreamWriter streamWriter)
        {
            if (!_queue.IsEmpty)
            {
                var stringBuilder = new StringBuilder();
                while (_queue.TryDequeue(out var line))
                {
                    stringBuilder.AppendLine(line);
                }

                streamWriter.Write(stringBuilder.ToString());
            }
        }

        private async Task ProcessQueue()
        {
            try
            {
                DirectoryUtility.EnsureFileDirectoryExists(FilePath, false);

                // Create truncates an earlier file at this path, and FileShare.Read lets other
                // readers open it while logging runs.
                using (var fileStream = new FileStream(FilePath, FileMode.Create, FileAccess.Write, FileShare.Read))
                using (var streamWriter = new StreamWriter(fileStream, new UTF8Encoding(true)) { AutoFlush = true })
                {
                    await streamWriter.WriteLineAsync(string.Join(",", GetHeaders()));

                    while (!_cts.IsCancellationRequested)
                    {
                        try
                        {
                            // Cancellation makes Delay throw. Catching it lets the loop condition
                            // end the loop, and the drain after the loop writes rows queued since
                            // the last tick.
                            await Task.Delay(LoggingInterval, _cts.Token);
                            WriteValues(streamWriter);
                        }
                        catch (OperationCanceledException)
                        {
                        }
                    }

                    WriteValues(streamWriter);
                }
            }
            catch (Exception ex)
            {
                // Any failure ends logging and is reported rather than rethrown, so the Wait in
                // Dispose still returns.
                _logService.AddLogWithException(LoggerCode.ProcessImageLoggingFailed, ex, IO.DisplayName, FilePath);
            }
        }

        public void Dispose()
        {
            _cts?.Cancel();
            _writeTask?.Wait();
            _cts?.Dispose();
        }
    }
}
