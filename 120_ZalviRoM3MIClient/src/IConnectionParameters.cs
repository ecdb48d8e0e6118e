/*
 * Splits connection settings into a read-only, cloneable view and a writable form that redeclares
 * each property with a setter. ConnectionCache uses the writable form as its key.
 */
using System;
using System.Security;

namespace ZalviRo.M3.MI.Client
{
  public interface IReadOnlyConnectionParameters : ICloneable
  {
    string Host { get; }
    int Port { get; }
    string Key { get; }
    string User { get; }
    SecureString Password { get; }
    string Mi { get; }
  }

  public interface IConnectionParameters : IReadOnlyConnectionParameters
  {
    new string Host { get; set; }
    new int Port { get; set; }
    new string Key { get; set; }
    new string User { get; set; }
    new SecureString Password { get; set; }
    new string Mi { get; set; }
  }
}
