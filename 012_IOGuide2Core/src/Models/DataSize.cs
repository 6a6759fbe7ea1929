/*
 * Base for the size models of an IO. Subclasses supply lengths, max sizes, JSON read and write,
 * and an edit property. This class holds the owning IO and builds zero-filled input and output
 * image buffers sized to the max sizes. The IO setter is also reachable through the explicit
 * IDataSizeInternal implementation.
 */
using Common.SolmetorParam;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IOGuide2.Core.Models
{
    public abstract class DataSize : IDataSizeInternal, IDataSize
    {
        public abstract byte InputLength { get; }
        public abstract byte OutputLength { get; }
        public abstract byte InputMaxSize { get; }
        public abstract byte OutputMaxSize { get; }
        public abstract void Init();
        public abstract void Read(JObject jObject, JsonReader reader);
        public abstract void Write(Newtonsoft.Json.JsonWriter writer);
        public abstract IIODataSizeEditProperty GetEditProperty();

        SolmetorIO IDataSizeInternal.IO
        {
            get => IO;
            set => IO = value;
        }
        InputImage IDataSize.BuildInput()
        {
            return BuildInput();
        }
        OutputImage IDataSize.BuildOutput()
        {
            return BuildOutput();
        }

        public SolmetorIO IO { get; internal set; }

        /// <summary>
        /// Returns null when the max size is 0, so callers must handle an IO with no image. For
        /// example, InputMaxSize 6 gives a six-byte buffer.
        /// </summary>
        internal InputImage BuildInput() => InputMaxSize > 0 ? new InputImage(new byte[InputMaxSize]) : null;

        internal OutputImage BuildOutput() => OutputMaxSize > 0 ? new OutputImage(new byte[OutputMaxSize]) : null;
    }
}
