/*
 * Holds one entry returned by IMetadataReader.LstTransactions as eight strings; MINM and TRNM are
 * also the names of LstFields' parameters.
 */
namespace ZalviRo.M3.MI.Client
{
  public interface ITransaction
  {
    string MINM { get; set; }
    string TRNM { get; set; }
    string SIMU { get; set; }
    string TRDS { get; set; }
    string VERS { get; set; }
    string PRFI { get; set; }
    string PRFO { get; set; }
    string CHID { get; set; }
  }
}
