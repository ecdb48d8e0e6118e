/*
 * Small key types passed between callers and IDataWriter. The first holds a folder-relative path
 * with a parameter hash, and a subclass adds the stored file name. A converter drops the hash to
 * give the path-and-name pair that reading and removal take.
 */
namespace ZalviRo.MS.OData.Data.Storage.InfraStructure
{
    public class RelativePathAndFileName
    {
        public string RelativePath
        {
            get;
            set;
        }

        public string FileName
        {
            get;
            set;
        }

        /// <summary>
        /// Copies only the path and the name; the parameter hash is not carried over.
        /// </summary>
        public static RelativePathAndFileName FromRelativePathParametersKeyAndFileName(RelativePathParametersKeyAndFileName data)
        {
            RelativePathAndFileName result = new RelativePathAndFileName();
            result.RelativePath = data.RelativePath;
            result.FileName = data.FileName;

            return result;
        }
    }

    public class RelativePathAndParametersKey
    {
        public string RelativePath
        {
            get;
            set;
        }

        public byte[] ParametersSha1
        {
            get;
            set;
        }
    }

    public class RelativePathParametersKeyAndFileName : RelativePathAndParametersKey
    {
        public string FileName
        {
            get;
            set;
        }
    }

}
