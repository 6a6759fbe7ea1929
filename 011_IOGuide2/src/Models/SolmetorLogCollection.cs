/*
 * Collects SolmetorLog entries for WPF binding and keeps at most MaxCount of them by dropping
 * entries from the front after each insert or cap change. The Add overloads turn an enum code, an
 * exception, or a code plus an exception into one log entry. The level comes from the code's bits,
 * and the source and message text come from the LanguageManager singleton. The mutating overrides
 * and the MaxCount accessors all lock SyncLock. WPF is given the same lock, so the collection can
 * be changed off the UI thread.
 */
using Common.SolmetorParam.Exceptions;
using IOGuide2.AutoUpdater.Common.Extensions;
using IOGuide2.Core;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using System;
using System.Collections.ObjectModel;
using System.Windows.Data;

namespace IOGuide2.Models
{
    public class SolmetorLogCollection : ObservableCollection<SolmetorLog>
    {
        private int _maxCount;

        public int MaxCount
        {
            get
            {
                lock (SyncLock)
                {
                    return _maxCount;
                }
            }
            set
            {
                lock (SyncLock)
                {
                    if (_maxCount != value)
                    {
                        _maxCount = value;

                        // Lowering the cap trims entries at once; raising it removes nothing.
                        TrimExcessLogs();
                    }
                }
            }
        }

        public object SyncLock { get; }

        public SolmetorLogCollection(int maxCount)
        {
            _maxCount = maxCount;

            SyncLock = new object();

            // Makes bound WPF views take SyncLock while they read the collection.
            BindingOperations.EnableCollectionSynchronization(this, SyncLock);
        }

        public void Add(Enum code, params object[] parameters)
        {
            Add(code, null, null, parameters);
        }

        public void Add(Enum code, string innerMessage, string stackTrace, params object[] parameters)
        {
            var level = GetLevel(code);
            var source = GetSource(code);
            var message = GetMessage(code, parameters);

            Add(new SolmetorLog(level, code, source, message, innerMessage, stackTrace));
        }

        public void Add(Exception ex)
        {
            if (ex is SolmetorException solmetorException)
            {
                // The inner exception supplies the stack trace and inner message, while the
                // exception's own code and parameters give the message.
                Add(solmetorException.MessageCode, solmetorException.InnerException, solmetorException.Parameters);
            }
            else if (ex is SolmetorParamException cpe)
            {
                Add(cpe.ErrorCode, cpe.InnerException, cpe.Parameters);
            }
            else
            {
                // Any other exception is logged as AppCode.UnhandledError, with the exception
                // itself supplying the stack trace and inner message.
                Add(AppCode.UnhandledError, ex);
            }
        }

        public void Add(Enum code, Exception exception, params object[] parameters)
        {
            // Both stay null when no exception is given, which leaves only the coded message.
            string stackTrace = exception?.ToString();
            string innerMessage = exception?.GetInnerMessage(ex => GetExceptionMessage(ex));

            Add(code, innerMessage, stackTrace, parameters);
        }

        protected override void InsertItem(int index, SolmetorLog item)
        {
            lock (SyncLock)
            {
                base.InsertItem(index, item);

                // Runs inside the same lock, so no reader sees more than MaxCount items. Trimming
                // starts at index 0, so when items are appended the oldest go first.
                TrimExcessLogs();
            }
        }

        protected override void RemoveItem(int index)
        {
            lock (SyncLock)
            {
                base.RemoveItem(index);
            }
        }

        protected override void ClearItems()
        {
            lock (SyncLock)
            {
                base.ClearItems();
            }
        }

        protected override void SetItem(int index, SolmetorLog item)
        {
            lock (SyncLock)
            {
                base.SetItem(index, item);
            }
        }

        private void TrimExcessLogs()
        {
            while (Count > _maxCount)
            {
                // Calls the base method directly because the caller already holds SyncLock.
                base.RemoveItem(0);
            }
        }

        public static string GetExceptionMessage(Exception ex)
        {
            if (ex is SolmetorException solmetorException)
            {
                return GetMessage(solmetorException.MessageCode, solmetorException.Parameters);
            }
            else if (ex is SolmetorParamException cpe)
            {
                return GetMessage(cpe.ErrorCode, cpe.Parameters);
            }
            else
            {
                return ex.Message;
            }
        }

        public static string GetMessage(Enum code, params object[] parameters)
        {
            try
            {
                // The key is built from the enum type name and value, so AppCode.UnhandledError
                // reads "AppCode.Messages.UnhandledError". Any failure in the lookup or the
                // formatting falls back to the code's name.
                return string.Format(SingletonBase<LanguageManager>.This.Message[$"{code.GetType().Name}.Messages.{code}"], parameters);
            }
            catch
            {
                return code.ToString();
            }
        }

        public static string GetSource(Enum code)
        {
            var lm = SingletonBase<LanguageManager>.This;
            var codeType = code.GetType();

            // The key uses only the enum type name plus ".Source", so all codes of one enum type
            // share a source.
            return lm.Message[codeType.Name + ".Source"];
        }

        public static MessageLevel GetLevel(Enum code)
        {
            // ParameterCode values are always hidden, whatever their bits.
            if (code is ParameterCode)
            {
                return MessageLevel.Hide;
            }
            else
            {
                // Keeps the top four bits of the code's numeric value as the level, so 0x20000005
                // masks to 0x20000000.
                return (MessageLevel)(Convert.ToUInt32(code) & 0xF0000000);
            }
        }
    }
}
