/*
 * Key gesture that never matches keystrokes coming from a text box, so typing plain keys into a
 * text field fires no command.
 */
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace IOGuide2.InputBindings
{
    public class BareKeyGesture : KeyGesture
    {
        public BareKeyGesture(ModifierKeys modifiers, Key key) : base(key, modifiers)
        {
        }

        public override bool Matches(object targetElement, InputEventArgs inputEventArgs)
        {
            if (inputEventArgs is KeyEventArgs e)
            {
                if (inputEventArgs.OriginalSource is TextBoxBase)
                {
                    return false;
                }

                // The comparison is exact: a gesture for Ctrl does not match Ctrl+Shift pressed
                // with the same key.
                return (Key == e.Key) && (Keyboard.Modifiers == Modifiers);
            }

            return false;
        }
    }
}
