/*
 * Gives each concrete converter type C one lazily created instance, shared through the static This
 * property.
 */
using System;

namespace Common.SolmetorParam.Converters
{
    public abstract class SingletonConverter<C, T, U> : Converter<T, U>
        where C : class, IConverter, new()
    {
        public static C This { get { return instance.Value; } }

        private static readonly Lazy<C> instance = new Lazy<C>(() => new C());

        protected SingletonConverter() { }
    }
}
