namespace ZalviRo.DataFormat.Converters {
    public enum DataFormatType {
        Xml,
        Json,
        Resx
    }
}
