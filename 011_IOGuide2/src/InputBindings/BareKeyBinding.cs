/*
 * Input binding that takes its gesture from its command when that command is a GestureCommand, and
 * from the binding itself otherwise.
 */
using System.Windows.Input;

using IOGuide2.Commands;

namespace IOGuide2.InputBindings
{
    internal class BareKeyBinding : InputBinding
    {
        public override InputGesture Gesture
        {
            get
            {
                if (this.Command is GestureCommand command)
                {
                    return command.Gesture;
                }

                return base.Gesture;
            }
        }
    }
}
