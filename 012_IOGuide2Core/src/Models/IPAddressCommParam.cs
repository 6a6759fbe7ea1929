/*
 * A byte-array parameter that passes its name and default value straight to the base.
 */
using Common.SolmetorParam;

namespace IOGuide2.Core.Models;

public class IPAddressCommParam : ByteArrayCommParam
{
    public IPAddressCommParam(string name, byte[] defaultValue) : base(name, defaultValue)
    {
    }
}
