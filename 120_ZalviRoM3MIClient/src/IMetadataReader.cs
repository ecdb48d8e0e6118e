/*
 * Lists programs, then a program's transactions by MINM, then a transaction's fields filtered by
 * the input flag.
 */
using System;
using System.Collections.Generic;

namespace ZalviRo.M3.MI.Client
{
  public interface IMetadataReader : IDisposable
  {
    IEnumerable<IProgram> LstPrograms();

    IEnumerable<ITransaction> LstTransactions(string MINM);

    IEnumerable<IField> LstFields(string MINM, string TRNM, bool input);
  }
}
