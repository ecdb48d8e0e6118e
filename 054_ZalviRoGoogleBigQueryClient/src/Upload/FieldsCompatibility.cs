/*
 * Outcome of a field-list comparison. None shares Compatible's value, zero, so the two compare
 * equal.
 */
namespace ZalviRo.Google.BigQuery.Client.Upload {

  public enum FieldsCompatibility {
    Compatible,
    // no incompatibility
    None = Compatible,
    FieldsCountMismatch,
    FieldTypeMismatch,
    NotCompatible,
    NoSourceData
  }

}
