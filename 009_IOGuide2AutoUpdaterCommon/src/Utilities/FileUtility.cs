/*
 * Creates folders while recording which ones are new. It also wraps delete, copy and file-open in
 * a retry loop that waits between failed tries and rethrows the last failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace IOGuide2.AutoUpdater.Common.Utilities
{
    public static class FileUtility
    {
        /// <summary>
        /// Records every missing level from path upward, deepest first, then creates them all in
        /// one call. For C:\a\b\c where only C:\a exists, the list gains C:\a\b\c then C:\a\b.
        /// Blank paths and existing folders add nothing.
        /// </summary>
        public static void CreateDirectory(List<string> createdDirectory, string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return;
            }

            var curDirInfo = new DirectoryInfo(path);
            
            if (curDirInfo.Exists)
            {
                return;
            }

            for (DirectoryInfo parentDirInfo = curDirInfo; parentDirInfo != null && parentDirInfo.Exists == false; parentDirInfo = parentDirInfo.Parent)
            { 
                createdDirectory.Add(parentDirInfo.FullName);
            }

            Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Tries retryCount times with delay milliseconds between tries; the defaults give three
        /// tries with about two seconds of waiting in all. A cancelled token ends the wait with
        /// TaskCanceledException.
        /// </summary>
        public static async Task TryDeleteFileAsync(string filePath, CancellationToken cancelToken, int retryCount = 3, int delay = 1000)
        {
            for (int i = 0; i < retryCount; i++)
            {
                try
                {
                    File.Delete(filePath);
                    break;
                }
                catch (Exception ex)
                {
                    if (i == retryCount - 1)
                    {
                        throw ex;
                    }
                    await Task.Delay(delay, cancelToken);
                }
            }
        }

        public static async Task TryCopyFileAsync(string srcFilePath, string destFilePath, CancellationToken cancelToken, int retryCount = 3, int delay = 1000)
        {
            // The destination folder is created before copying, and an existing destination file
            // is overwritten.
            DirectoryUtility.EnsureFileDirectoryExists(destFilePath);

            for (int i = 0; i < retryCount; i++)
            {
                try
                {
                    File.Copy(srcFilePath, destFilePath, true);
                    break;
                }
                catch (Exception ex)
                {
                    if (i == retryCount - 1)
                    {
                        throw ex;
                    }
                    await Task.Delay(delay, cancelToken);
                }
            }
        }

        /// <summary>
        /// Returns the first stream that opens; the caller owns and disposes it.
        /// </summary>
        public static async Task<FileStream> GetFileStreamAsync(string filePath, FileMode fileMode, FileAccess fileAccess, FileShare fileShare, CancellationToken cancelToken, int maxRetries = 3, int delay = 1000)
        {
            for (int i = 0; i < maxRetries; ++i)
            {
                try
                {
                    return new FileStream(filePath, fileMode, fileAccess, fileShare);
                }
                catch (Exception nextEx)
                {
                    if (i == maxRetries - 1)
                    {
                        throw nextEx;
                    }
                    await Task.Delay(delay, cancelToken);
                }
            }
            // Reached only when maxRetries is zero or less, since the loop then never runs.
            return null;
        }
    }
}
