/*
 * Holds a thread-safe set of communication status flags. SetFlag ORs bits in, ResetFlag clears
 * them, and Reset returns the value to Operating. Each method compares the old and new value under
 * the lock and notifies Value and HasError after the lock is released, only when the value
 * actually changed. HasError is true for any value other than Operating.
 */
using GalaSoft.MvvmLight;
using Newtonsoft.Json;

namespace IOGuide2.Core.Models
{
    public class CommStatus : ObservableObject
    {
        /// <summary>
        /// このフィールドのロックオブジェクトを取得します。
        /// </summary>
        private readonly object _lockObject = new object();
        /// <summary>
        /// このフィールドの通信状態を取得または設定します。
        /// </summary>
        private CommStatusValue _value;

        /// <summary>
        /// このインスタンスの通信状態を取得します。
        /// </summary>
        [JsonIgnore]
        public bool HasError => (Value != CommStatusValue.Operating);

        /// <summary>
        /// このインスタンスの通信状態を取得します。
        /// </summary>
        [JsonIgnore]
        public CommStatusValue Value
        {
            get { lock (_lockObject) return _value; }
        }

        /// <summary>
        /// このインスタンスのフラグを設定します。
        /// </summary>
        /// <param name="value"></param>
        internal void SetFlag(CommStatusValue value)
        {
            var flag = false;
            lock (_lockObject)
            {
                var old = _value;
                // Bitwise OR, so setting a flag that is already set leaves the value unchanged and
                // raises no notification.
                _value |= value;
                flag = !(old == _value);
            }
            if (flag)
            {
                RaisePropertiesChanged();
            }
        }

        /// <summary>
        /// このインスタンスのフラグをリセットします。
        /// </summary>
        /// <param name="value"></param>
        internal void ResetFlag(CommStatusValue value)
        {
            var flag = false;
            lock (_lockObject)
            {
                var old = _value;
                // Clears only the given bits: with A and B set, ResetFlag(A) leaves B set.
                _value = _value & ~value;
                flag = !(old == _value);
            }
            if (flag)
            {
                RaisePropertiesChanged();
            }
        }

        /// <summary>
        /// このインスタンスのフラグを全てリセットします。
        /// </summary>
        internal void Reset()
        {
            var flag = false;
            lock (_lockObject)
            {
                var old = _value;
                // Assigns Operating outright instead of clearing bits, so every flag goes in one
                // step.
                _value = CommStatusValue.Operating;
                flag = !(old == _value);
            }
            if (flag)
            {
                RaisePropertiesChanged();
            }
        }

        /// <summary>
        /// ObservableObjectの変更通知のラッパー。
        /// </summary>
        private void RaisePropertiesChanged()
        {
            // Called outside the lock, so handlers that read Value or HasError do not run while
            // _lockObject is held.
            RaisePropertyChanged(nameof(Value));
            RaisePropertyChanged(nameof(HasError));
        }
    }
}
