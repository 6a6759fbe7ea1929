/*
 * Gives each subclass one lazily created, shared instance, reached through This. The instance is
 * built by reflection on first access, so the subclass can keep its parameterless constructor
 * non-public. Lazy's default mode makes that first creation thread-safe.
 */
using System;
using GalaSoft.MvvmLight;

namespace IOGuide2.Core.Models
{
    public abstract class SingletonBase<T> : ObservableObject where T : SingletonBase<T>
    {
        #region â— Fields â—

        /// <summary>
        /// Passing true lets Activator use a non-public parameterless constructor. Each closed type
        /// T has its own static field, so every subclass gets a separate instance.
        /// </summary>
        private static readonly Lazy<T> s_instance = new Lazy<T>(() => (T)Activator.CreateInstance(typeof(T), true));
        #endregion

        #region â— Properties â—

        public static T This => s_instance.Value;
        #endregion

        #region Constructors

        protected SingletonBase()
        {
        }
        #endregion

    }
}
