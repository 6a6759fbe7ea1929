/*
 * Register pairs a context type with a dialog type, both of which must be classes. The other
 * methods act on a context instance. The service is IDisposable.
 */
using System;

namespace IOGuide2.Core.Services
{
    /// <summary>
    /// UI Dialog 서비스 와 연동을 위한 Service Inteface
    /// </summary>
    public interface IDialogService : IDisposable
    {
        void Register<TContext, TDialog>()
            where TContext : class, IDialogContext
            where TDialog : class, IDialog;

        void Show<TContext>(TContext context)
           where TContext : IDialogContext;

        bool? ShowDialog<TContext>(TContext context)
            where TContext : IDialogContext;

        void Close<TContext>(TContext context)
           where TContext : IDialogContext;

        void SetDialogResult<TContext>(TContext context, bool result)
            where TContext : IDialogContext;

        /// <summary>
        /// Returns a plain bool, whereas ShowDialog returns a nullable bool.
        /// </summary>
        bool GetDialogResult<TContext>(TContext context)
            where TContext : IDialogContext;

        void Clear();
    }
}
