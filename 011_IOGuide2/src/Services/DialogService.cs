/*
 * Maps view-model context types to dialog window types and tracks which dialogs are open. Callers
 * register a context/dialog pair first. Show and ShowDialog then find the dialog type from the
 * context's runtime type, create it by reflection, set it up from the context and add it to an
 * open list. Close, SetDialogResult and GetDialogResult search that list by comparing each
 * dialog's DataContext with the given context. Clear closes every tracked dialog and empties both
 * the list and the registry.
 */
namespace IOGuide2.Services;

using System.Windows;
using System.Collections.Concurrent;
using IOGuide2.Core.Services;
using IOGuide2.Core.Models;

public class DialogService : IDialogService, IDisposable
{
  /// <summary>
  /// Registry of context type to dialog type.
  /// </summary>
  private readonly ConcurrentDictionary<Type, Type> _registered = new();
  private readonly List<IDialog> _opened = [];

  public void Register<TContext, TDialog>()
      where TContext : class, IDialogContext
      where TDialog : class, IDialog
  {
    // TryAdd fails when the context type is already registered, so registering the same context
    // type twice throws, even with the same dialog type.
    var result = _registered.TryAdd(typeof(TContext), typeof(TDialog));
    if (!result)
    {
      throw new Exception("Failed to register dialog type.");
    }
  }

  public void Show<TContext>(TContext context) where TContext : IDialogContext
  {
    this.Show(context, isModal: false);
  }

  public bool? ShowDialog<TContext>(TContext context) where TContext : IDialogContext
  {
    return this.Show(context, isModal: true);
  }

  public static Window? GetActivatedWindow()
  {
    // SingleOrDefault throws if more than one window reports IsActive; with no active window it
    // falls back to MainWindow.
    return Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive)
        ?? Application.Current?.MainWindow;
  }

  private bool? Show<TContext>(TContext context, bool isModal = false) where TContext : IDialogContext
  {
    // The lookup uses the runtime type of context rather than TContext, so a subclass of a
    // registered context needs its own registration.
    if (!_registered.TryGetValue(context.GetType(), out var dialogType))
    {
      throw new NotImplementedException("There is no matched dialog type.");
    }

    // A context that is already open only brings its window to the front and returns null, even
    // when called through ShowDialog.
    var opendDialog = _opened.FirstOrDefault(x => x.DataContext.Equals(context));
    if (opendDialog is not null)
    {
      opendDialog.Activate();
      return default;
    }

    object?[]? args = null;
    // Help dialogs receive the context's ManualBookmark as a constructor argument; other dialog
    // types are created with a parameterless constructor, since args stays null.
    if (typeof(IHelpDialog).IsAssignableFrom(dialogType))
    {
      args = [context.ManualBookmark]; // given bookmark for help.
    }
    var dialog = (Activator.CreateInstance(dialogType, args) as IDialog)!;

    dialog.Width = context.Width;
    dialog.Height = context.Height;
    dialog.Topmost = context.Topmost;
    dialog.DataContext = context;
    dialog.Owner = context.HasNoOwner ? null : DialogService.GetActivatedWindow();
    // The dialog is tracked before it is shown, so while ShowDialog blocks, Close and
    // SetDialogResult can still find it by its context.
    _opened.Add(dialog);
    
    if (isModal)
    {
      return dialog.ShowDialog();
    }

    dialog.Show();
    return default;
  }

  public void Close<TContext>(TContext context) where TContext : IDialogContext
  {
    var dialog = _opened.FirstOrDefault(x => x.DataContext.Equals(context));
    // CanClose can refuse, in which case the dialog stays open and tracked.
    if (dialog is not null && context.CanClose())
    {
      if (_opened.Remove(dialog))
      {
        dialog.Close();
        dialog.DataContext = null;
        DialogService.GetActivatedWindow()?.Activate();
      }
    }
  }

  public void SetDialogResult<TContext>(TContext context, bool result) where TContext : IDialogContext
  {
    var dialog = _opened.FirstOrDefault(x => x.DataContext.Equals(context));
    if (dialog is not null)
    {
      dialog.DialogResult = result;
    }
  }

  public bool GetDialogResult<TContext>(TContext context) where TContext : IDialogContext
  {
    var dialog = _opened.FirstOrDefault(x => x.DataContext.Equals(context));
    // Returns false both when no tracked dialog matches and when its DialogResult is still null.
    return dialog?.DialogResult.GetValueOrDefault() ?? false;
  }

  public void Clear()
  {
    try
    {
      // Closes a snapshot so that the list is not enumerated while dialogs close, and one dialog
      // that throws does not stop the rest.
      var dialogs = _opened.ToList();
      foreach (var dialog in dialogs)
      {
        try
        {
          dialog.Close();
        }
        catch
        {
          // ignored.
        }
      }

      _opened.Clear();
      // Registrations are cleared too, so Register must be called again before Show after Clear or
      // Dispose.
      _registered.Clear();
    }
    catch (Exception e)
    {
      LogService.This.AddLog(e, displayMessage: false);
    }
  }

  public void Dispose()
  {
    Clear();
  }
}
