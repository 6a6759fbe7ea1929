namespace IOGuide2.ViewModel.ViewModels
{
    /// <summary>
    /// A pane of the docking layout.
    /// </summary>
    public interface IViewModel
    {
        bool IsActive { get; set; }

        bool IsSelected { get; set; }

        bool IsVisible { get; set; }
    }

    /// <summary>
    /// A tool pane, placed in the layout pane named <see cref="PaneName"/>.
    /// </summary>
    public interface IToolViewModel : IViewModel
    {
        string PaneName { get; }
    }

    /// <summary>
    /// A document pane, placed in the document pane of the layout.
    /// </summary>
    public interface IDocumentViewModel : IViewModel
    {
    }

    /// <summary>
    /// A document whose selection follows the other documents' selection.
    /// </summary>
    public interface ISelectionSyncViewModel : IDocumentViewModel
    {
    }
}
