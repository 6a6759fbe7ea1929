/*
 * Event data that carries the CommParam whose online or project value changed.
 */
namespace Common.SolmetorParam.EventArgs
{
    public class CommParamValueChangedEventArgs : System.EventArgs
    {
        public ICommParam Param { get; }

        public CommParamValueChangedEventArgs(ICommParam param)
        {
            Param = param;
        }
    }
}
