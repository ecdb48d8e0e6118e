/*
 * Turns text in a named source format into one target format, either returned as a string or
 * written to a stream; CanConvertFrom reports which sources are accepted.
 */
using System;
using System.IO;

namespace ZalviRo.DataFormat.Converters {
    internal interface IDataFormatConverter {
        bool CanConvertFrom(DataFormatType type);

        string Convert(string data, DataFormatType type);
        string Convert(TextReader textReader, DataFormatType type);

        void WriteTo(Stream output, string data, DataFormatType type);
        void WriteTo(Stream output, TextReader textReader, DataFormatType type);
    }
}
