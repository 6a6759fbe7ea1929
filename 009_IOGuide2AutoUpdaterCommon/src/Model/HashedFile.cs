/*
 * Pairs a relative file path with its expected hash bytes; both are required, and JSON binds them
 * through the constructor by parameter name.
 */
using System;
using Newtonsoft.Json;

namespace IOGuide2.AutoUpdater.Common.Model
{
    public class HashedFile
    {
        public string FilePath { get; }
        public byte[] Hash { get; }

        [JsonConstructor]
        public HashedFile(string filePath, byte[] hash)
        {
            FilePath = !String.IsNullOrEmpty(filePath) ? filePath : throw new ArgumentNullException("filePath");
            Hash = hash ?? throw new ArgumentNullException("hash");
        }
    }
}
