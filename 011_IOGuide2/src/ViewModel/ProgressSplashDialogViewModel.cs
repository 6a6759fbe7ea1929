/*
 * Base class for splash dialogs that show a progress value. It sizes the window to 350 by 125 and
 * exposes a Progress<float> that subclasses hand to their operation; each report updates the
 * bindable Progress property.
 */
using System.Threading.Tasks;

namespace IOGuide2.ViewModel
{
    public abstract class ProgressSplashDialogViewModel<T> : AsyncDialogViewModel<T> where T : Task
    {
        private float _progress;
        public override double Width { get; set; } = 350;
        public override double Height { get; set; } = 125;
        public float Progress
        {
            get => _progress;
            set => Set(ref _progress, value);
        }
        public System.Progress<float> OnProgress { get; private set; }

        public ProgressSplashDialogViewModel(string iconName) : base(iconName)
        {
            // Progress<T> captures the synchronization context current when it is built and posts
            // each report there, so reports from the thread-pool work arrive on that context.
            OnProgress = new System.Progress<float>(OnProgressChanged);
        }

        protected virtual void OnProgressChanged(float progress)
        {
            Progress = progress;
        }
    }
}
