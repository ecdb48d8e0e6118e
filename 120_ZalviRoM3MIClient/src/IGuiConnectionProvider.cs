/*
 * Accepts connection parameters and an owner window handle passed as IntPtr.
 */
using System;

namespace ZalviRo.M3.MI.Client
{
  public interface IGuiConnectionProvider
  {
    void SetConnectionParameters(IConnectionParameters connectionParameters);

    void SetOwner(IntPtr hWnd);
  }
}
