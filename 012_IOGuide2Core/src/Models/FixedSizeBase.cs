/*
 * Gives fixed-size models empty Init, Read and Write overrides, so nothing is loaded or written
 * for them.
 */
using IOGuide2.Core.Converters;
using IOGuide2.Core.Extensions;
using IOGuide2.Core.Managers;
using Newtonsoft.Json.Linq;

namespace IOGuide2.Core.Models
{
    public abstract class FixedSizeBase : DataSize
    {
        public override void Init()
        {

        }

        public override void Read(JObject jObject, Newtonsoft.Json.JsonReader reader)
        {

        }

        public override void Write(Newtonsoft.Json.JsonWriter writer)
        {

        }

        public override IIODataSizeEditProperty GetEditProperty()
        {
            // Callers get no edit property for fixed sizes and must check for null.
            return null;
        }
    }
}
