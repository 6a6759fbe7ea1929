/*
 * Event data that carries the changed ISpecParam as it was passed.
 */
namespace Common.SolmetorParam.EventArgs
{
    public class SpecParamChangedEventArgs : System.EventArgs
    {
        public ISpecParam Param { get; }

        public SpecParamChangedEventArgs(ISpecParam param)
        {
            Param = param;
        }
    }
}
