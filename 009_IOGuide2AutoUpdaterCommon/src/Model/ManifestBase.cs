/*
 * The default Serialize writes the whole derived object as Newtonsoft JSON.
 */
using Newtonsoft.Json;

namespace IOGuide2.AutoUpdater.Common.Model
{
    public abstract class ManifestBase : IManifest
    {
        public virtual string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
