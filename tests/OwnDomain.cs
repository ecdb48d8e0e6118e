using System;

namespace Backend.Tests
{
    /// <summary>
    /// An AppDomain of a test's own on the tests' configuration file (another class may make the main
    /// domain look like a hosted site), holding an instance of T; unloaded when disposed.
    /// </summary>
    public class OwnDomain<T> : IDisposable where T : MarshalByRefObject
    {
        readonly AppDomain _domain;

        public OwnDomain(string name)
        {
            var setup = new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = typeof(OwnDomain<T>).Assembly.Location + ".config"
            };
            _domain = AppDomain.CreateDomain(name, null, setup);
            Instance = (T)_domain.CreateInstanceAndUnwrap(typeof(T).Assembly.FullName, typeof(T).FullName);
        }

        public T Instance { get; }

        public void Dispose()
        {
            AppDomain.Unload(_domain);
        }
    }
}
