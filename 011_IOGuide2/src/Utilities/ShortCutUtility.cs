/*
 * Holds the keyboard gestures of the commands, each created once in a static property and shared
 * by every binding that reads it. Related commands share a function key and differ by modifier.
 */
using System.Windows.Input;
using IOGuide2.InputBindings;

namespace IOGuide2.Utilities
{
    /// <summary>
    /// Keyboard shortcuts of the menu and toolbar commands.
    /// </summary>
    public static class ShortCutUtility
    {
        public static BareKeyGesture NewProject { get; } = new(ModifierKeys.Control, Key.N);
        public static BareKeyGesture OpenProject { get; } = new(ModifierKeys.Control, Key.O);
        public static BareKeyGesture SaveProject { get; } = new(ModifierKeys.Control, Key.S);
        /// <summary>
        /// Alt+F4 is also the usual Windows key to close a window.
        /// </summary>
        public static BareKeyGesture Exit { get; } = new(ModifierKeys.Alt, Key.F4);
        /// <summary>
        /// Plain F2 renames; Control+F2 and Control+Shift+F2 below open the specification and the
        /// online document.
        /// </summary>
        public static BareKeyGesture Rename { get; } = new(ModifierKeys.None, Key.F2);
        public static BareKeyGesture AddNA { get; } = new(ModifierKeys.Control | ModifierKeys.Shift, Key.N);
        public static BareKeyGesture AddIO { get; } = new(ModifierKeys.Control | ModifierKeys.Shift, Key.I);
        public static BareKeyGesture Delete { get; } = new(ModifierKeys.None, Key.Delete);
        /// <summary>
        /// Shift with the arrow keys moves an item up or down.
        /// </summary>
        public static BareKeyGesture MoveUp { get; } = new(ModifierKeys.Shift, Key.Up);
        public static BareKeyGesture MoveDown { get; } = new(ModifierKeys.Shift, Key.Down);
        /// <summary>
        /// Auto scan uses Control+F5, while plain F5 starts monitoring and Shift+F5 stops it.
        /// </summary>
        public static BareKeyGesture AutoScan { get; } = new(ModifierKeys.Control, Key.F5);
        public static BareKeyGesture About { get; } = new(ModifierKeys.Shift, Key.F1);
        /// <summary>
        /// Within F1, plain opens the manual, Shift opens About, and Control opens the update
        /// history.
        /// </summary>
        public static BareKeyGesture UserManual { get; } = new(ModifierKeys.None, Key.F1);
        public static BareKeyGesture UpdateHistory { get; } = new(ModifierKeys.Control, Key.F1);
        public static BareKeyGesture ValidationCheck { get; } = new(ModifierKeys.None, Key.F7);
        public static BareKeyGesture OnlineComparison { get; } = new(ModifierKeys.None, Key.F6);
        public static BareKeyGesture MonitoringStart { get; } = new(ModifierKeys.None, Key.F5);
        public static BareKeyGesture MonitoringStop { get; } = new(ModifierKeys.Shift, Key.F5);
        /// <summary>
        /// F8 follows the F5 pattern: plain starts synchronization, Shift stops it.
        /// </summary>
        public static BareKeyGesture SynchronizationStart { get; } = new(ModifierKeys.None, Key.F8);
        public static BareKeyGesture SynchronizationStop { get; } = new(ModifierKeys.Shift, Key.F8);
        /// <summary>
        /// Process image transfers use Control and parameter transfers use no modifier; in both,
        /// adding Shift turns download into upload.
        /// </summary>
        public static BareKeyGesture ProcessImageDownload { get; } = new(ModifierKeys.Control, Key.F9);
        public static BareKeyGesture ProcessImageUpload { get; } = new(ModifierKeys.Control | ModifierKeys.Shift, Key.F9);
        public static BareKeyGesture ParameterDownload { get; } = new(ModifierKeys.None, Key.F9);
        public static BareKeyGesture ParameterUpload { get; } = new(ModifierKeys.Shift, Key.F9);
        public static BareKeyGesture Properties { get; } = new(ModifierKeys.Alt, Key.Enter);
        public static BareKeyGesture Specification { get; } = new(ModifierKeys.Control, Key.F2);
        public static BareKeyGesture OnlineDocument { get; } = new(ModifierKeys.Control | ModifierKeys.Shift, Key.F2);
    }
}
