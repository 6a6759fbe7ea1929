/*
 * Abstract byte-array parameter base for I/O data that sets its editability once, when it is
 * built.
 */
using Common.SolmetorParam;

namespace IOGuide2.Core.Models
{
  public abstract class IOData : ByteArrayCommParam
  {
    public IOData(string name, byte[] projectRawValue, bool isEditable) : base(name, projectRawValue)
    {
      IsEditable = isEditable;
    }
  }
}
