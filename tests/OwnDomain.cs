using System;

namespace Backend.Tests
{
    /// <summary>
    /// A test's own application domain (TestDomain.Create) holding an instance of T; unloaded when disposed.
    /// </summary>
    public class OwnDomain<T> : IDisposable where T : MarshalByRefObject
    {
        readonly AppDomain _domain;

        public OwnDomain(string name)
        {
            _domain = TestDomain.Create(name);
            Instance = (T)_domain.CreateInstanceAndUnwrap(typeof(T).Assembly.FullName, typeof(T).FullName);
        }

        public T Instance { get; }

        public void Dispose()
        {
            AppDomain.Unload(_domain);
        }
    }
}
