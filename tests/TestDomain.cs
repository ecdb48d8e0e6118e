using System;

namespace Backend.Tests
{
    /// <summary>
    /// An application domain of a test's own, on the tests' folder and their App.config: what runs there
    /// (a site, a web service, static settings) leaves the other test classes' domain as it was.
    /// </summary>
    static class TestDomain
    {
        public static AppDomain Create(string name)
        {
            var setup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = typeof(TestDomain).Assembly.Location + ".config" };
            return AppDomain.CreateDomain(name, null, setup);
        }
    }
}
