// Stand-in for the Java VM (jvm.dll) and for the native half of the JNI bridge (006's
// ZalviRo.Java.JNI classes, 020's query helper calls), none of which is in the repository.
// No Java runs: creating the VM, attaching a thread, finding a class or method and creating an
// object give empty handles, and the query helper's calls of the Java class
// zalviro/google/visualization/datasource/query/Helper go to QueryEngine beside this file.
using System.Runtime.InteropServices;
using GoogleVisualizationQuery;

namespace ZalviRo.Java.JNI
{
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct JavaVMBridge
    {
        private long m_value;
    }

    public partial class NativeTIDHolder
    {
        private void prDispose() { m_disposed = true; }
        private void prFinalize() { m_disposed = true; }
    }

    public partial class JavaVM
    {
        public JniEnv CreateVM(System.Collections.Generic.List<string> jarFiles, JavaOptions options, string jvmVersion)
        {
            return new MainJniEnv();
        }

        private void prDispose() { m_disposed = true; }
        private void prFinalize() { m_disposed = true; }
    }

    public partial class JniEnv
    {
        public JniEnv AttachCurrentThread() { return new JniEnv(); }
        public JClass FindClass(string name) { return new JClass(); }
        private void prDispose() { }
        private void prFinalize() { }
    }

    public partial class MainJniEnv
    {
        private void prDispose() { m_disposed = true; }
        private void prFinalize() { m_disposed = true; }
    }

    public partial class JClass
    {
        public JMethodID GetMethodID(string name, string signature) { return new JMethodID(); }
        public JObject CreateInstance() { return new JObject(); }
        private void prDispose() { }
        private void prFinalize() { }
    }

    public partial class JMethodID
    {
        private void prDispose() { m_disposed = true; }
        private void prFinalize() { m_disposed = true; }
    }

    public partial class JObject
    {
        private bool m_breakAtDtor;

        public JObject MakeGlobal(bool manageCls)
        {
            var target = new JObject();
            prMakeGlobal(target, manageCls);
            return target;
        }

        public JObject DuplicateForCurrentThread(JniEnv threadEnv, bool manageCls)
        {
            var target = new JObject();
            prDuplicateForCurrentThread(target, threadEnv, manageCls);
            return target;
        }

        public void SetBreakAtDtor(bool breakAtDtor) { m_breakAtDtor = breakAtDtor; }

        private void prMakeGlobal(JObject target, bool manageCls)
        {
            target.m_jniEnv = m_jniEnv;
            target.m_cls = m_cls;
        }

        private void prDuplicateForCurrentThread(JObject target, JniEnv threadEnv, bool manageCls)
        {
            target.m_jniEnv = threadEnv;
            target.m_cls = m_cls;
        }

        protected void dispose(bool disposing) { Dispose(disposing); }
        protected void ReleaseManagedResources() { prDispose(); }
        protected void ReleaseUnmanagedResources() { prFinalize(); }

        private void prDispose()
        {
            if (m_breakAtDtor && System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
            m_disposed = true;
        }

        private void prFinalize() { m_disposed = true; }
    }
}

namespace ZalviRo.Google.Visualization.DataSource.Query.JNI
{
    public partial class Query
    {
        internal GoogleVisualizationQuery.Query Parsed;
    }

    public partial class DataTable
    {
        internal string Json;
    }

    public partial class QueryHelper
    {
        private DataTable _LoadJson(string json) { return new DataTable { Json = json }; }

        private Query _Parse(string tq) { return new Query { Parsed = QueryEngine.Parse(tq) }; }

        private DataTable _ExecuteIntoDT(string json, IQuery<Query> iq) { return new DataTable { Json = _Execute(json, iq) }; }

        private DataTable _ExecuteIntoDT(IDataTable<DataTable> idt, IQuery<Query> iq) { return _ExecuteIntoDT(idt.GetUnderlyingDataTable().Json, iq); }

        private string _Execute(string json, IQuery<Query> iq) { return QueryEngine.Execute(json, iq.GetUnderlyingQuery().Parsed); }

        private string _Execute(IDataTable<DataTable> idt, IQuery<Query> iq) { return _Execute(idt.GetUnderlyingDataTable().Json, iq); }

        private string _ParseAndExecute(string json, string tq) { return QueryEngine.Execute(json, QueryEngine.Parse(tq)); }
    }
}
