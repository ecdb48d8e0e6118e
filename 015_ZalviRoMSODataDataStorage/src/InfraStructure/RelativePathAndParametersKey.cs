/*
 * Value holders that locate stored data: a relative path with a file name, a relative path with
 * the parameters hash, and a subclass adding the file name; the static converter copies path and
 * name and drops the hash.
 */
namespace ZalviRo.MS.OData.Data.Storage.InfraStructure
{
    public class RelativePathAndFileName
    {
        public string RelativePath { set; get; }
        public string FileName { set; get; }

        public static RelativePathAndFileName FromRelativePathParametersKeyAndFileName(RelativePathParametersKeyAndFileName data)
        {
            return new RelativePathAndFileName { RelativePath = data.RelativePath, FileName = data.FileName };
        }
    }

    public class RelativePathAndParametersKey
    {
        public string RelativePath { get; set; }
        public byte[] ParametersSha1 { get; set; }
    }

    public class RelativePathParametersKeyAndFileName : RelativePathAndParametersKey
    {
        public string FileName { get; set; }
    }
}
