/*
 * Base class for view models that raises PropertyChanged so that WPF bindings refresh, optionally
 * keeping a reference to a window object.
 */
using System.ComponentModel;

namespace SelriLio
{
    public abstract class ViewModel : INotifyPropertyChanged
    {
        public object m_wnd;
        public ViewModel(object wnd)
        {
            m_wnd = wnd;
        }
        public ViewModel()
        {

        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Subclasses put their setup here; neither constructor calls it.
        /// </summary>
        public abstract void InitializeViewModel();
        public void NotifyPropertyChanged(string propName)
        {
            if(PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
    }

}
