using System;

namespace ZalviRo.Core.Objects
{
    public static class Extensions
    {
        /// <summary>
        /// Disposes the object when it is disposable; returns the default value, so a field can be
        /// cleared in the same statement: <c>_field = _field.DisposeIfDisposable();</c>
        /// </summary>
        public static T DisposeIfDisposable<T>(this T obj)
        {
            var disposable = obj as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
            return default(T);
        }
    }
}
