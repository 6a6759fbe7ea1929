/*
 * Holds the application-wide DisplayMode, which ParamExtensions reads through
 * SingletonBase<DisplayModeManager>.This when formatting values; changes are stored through Set.
 */
using IOGuide2.Core.Models;

namespace IOGuide2.Core.Managers
{
    public class DisplayModeManager : SingletonBase<DisplayModeManager>
    {
        private DisplayMode _displayMode;
        public DisplayMode DisplayMode
        {
            get { return _displayMode; }
            set { Set(ref _displayMode, value); }
        }

        private DisplayModeManager() { }
    }
}
