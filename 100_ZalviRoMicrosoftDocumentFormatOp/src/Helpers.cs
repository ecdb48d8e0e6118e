namespace ZalviRo.Microsoft.DocumentFormat.OpenXml
{
    internal class Helpers
    {
        #region Public Methods

        /// <summary>
        /// Converts a 1-based column number into an Excel column name (e.g. 27 becomes AA).
        /// </summary>
        public static string GetExcelColumnName(int columnNumber)
        { 
            int dividend = columnNumber;
            string columnName = string.Empty;
            int mod;

            while (dividend > 0)
            {
                // Columns have no zero digit, so the number is shifted down by one before taking
                // the remainder: 27 gives mod 0, letter A.
                mod = (dividend - 1) % 26;
                columnName = System.Convert.ToChar(65 + mod).ToString() + columnName;
                // Subtracting mod before dividing carries the shifted digit: 27 becomes (27 - 0) /
                // 26 = 1, which adds a leading A to give "AA". Zero or negative input returns an
                // empty string.
                dividend = (dividend - mod) / 26;
            }

            return columnName;
        }

        #endregion Public Methods
    }
}
