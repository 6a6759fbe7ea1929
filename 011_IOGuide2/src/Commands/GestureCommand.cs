/*
 * A command that also carries its menu text, tooltip, icon and key gesture. The localized header
 * and tooltip are looked up once, at construction, from the UI text table by the command's key.
 */
using System;
using System.Windows.Input;
using System.Windows.Media;
using IOGuide2.Core.Commands;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.InputBindings;

namespace IOGuide2.Commands
{
    public class GestureCommand : RelayCommand
    {
        #region Properties
        public string           UIKey       { get; }
        public string           Header      { get; }
        public string           ToolTip     { get; }
        /// <summary>
        /// Icon and Gesture hide base members with new, so code that sees the command as a
        /// RelayCommand reads the base members instead.
        /// </summary>
        public new ImageSource  Icon        { get; set; }
        public new BareKeyGesture Gesture   { get; set; }

        public string InputGestureText
            => s_keyGestureConverter.ConvertToString(Gesture);

        private static readonly KeyGestureConverter s_keyGestureConverter = new KeyGestureConverter();
        #endregion

        #region Constructors
        public GestureCommand(string uiKey, Action<object> execute = null, Func<bool> canExecute = null) : base(execute, canExecute)
        {
            UIKey       = uiKey;

            // For a key Save, the lookups use Save.Header and Save.ToolTip.
            Header      = LanguageManager.This.UI[UIKey + ".Header"];
            ToolTip     = LanguageManager.This.UI[UIKey + ".ToolTip"];
        }
        #endregion

        #region Methods
        /// <summary>
        /// The copy keeps the key, execute delegate and icon but takes a new canExecute; Gesture is
        /// not carried over.
        /// </summary>
        public GestureCommand DeriveWithCanExecute(Func<bool> canExecute = null)
            => new GestureCommand(UIKey, _execute, canExecute)
            {
                Icon = this.Icon
            };
        #endregion
    }
}
