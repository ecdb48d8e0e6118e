/*
 * Wraps a Java helper class reached through JNI so .NET code can load JSON into data tables, parse
 * query text and run queries. DataTable and Query are thin JObject wrappers whose "underlying"
 * accessors return the object itself, which lets QueryHelper cast interface arguments back to
 * these JNI types. QueryHelper finds the Java class, resolves one method ID per entry point by
 * name and JNI signature, and creates a Java instance, all in its constructor. Its public methods
 * forward to underscore-prefixed counterparts, and each Dispose override runs a release helper
 * before the base dispose.
 */
using System;
using System.Runtime;
using ZalviRo;
using ZalviRo.Java.JNI;


namespace ZalviRo.Google.Visualization.DataSource.Query.JNI
{
      public partial class DataTable : JObject, IDataTable<ZalviRo.Google.Visualization.DataSource.Query.JNI.DataTable>
   {

      public DataTable()

      {}

      /// <summary>
      /// The new modifier hides the base class's lowercase dispose with a version that only
      /// forwards to it.
      /// </summary>
      protected new void dispose(bool disposing)
      {
         base.dispose(disposing);
      }


      /// <summary>
      /// Returns the wrapper itself; this type keeps no separate underlying object to hand out.
      /// </summary>
      public virtual object GetUnderlyingDataTable()
      {
         object vRet
            = this;
         return vRet;
      }

      /// <summary>
      /// Typed form of the same self reference, used by the explicit interface implementation
      /// below.
      /// </summary>
      public virtual ZalviRo.Google.Visualization.DataSource.Query.JNI.DataTable
         GetUnderlyingDataTable2()
      {
         ZalviRo.Google.Visualization.DataSource.Query.JNI.DataTable vRet
            = this;
         return vRet;
      }


      /// <summary>
      /// Explicit IDataTable&lt;DataTable&gt; implementation, reachable only through that
      /// interface; it calls GetUnderlyingDataTable2 so an override of that method also changes
      /// this result.
      /// </summary>
      ZalviRo.Google.Visualization.DataSource.Query.JNI.DataTable
         ZalviRo.Google.Visualization.DataSource.Query.IDataTable<ZalviRo.Google.Visualization.DataSource.Query.JNI.DataTable>.GetUnderlyingDataTable()
      {
         ZalviRo.Google.Visualization.DataSource.Query.JNI.DataTable vRet
            = GetUnderlyingDataTable2();
         return vRet;
      }


      /// <summary>
      /// Disposing true means an explicit Dispose call, so managed resources are released; false
      /// means the finalizer path, where only unmanaged resources are touched. In both branches
      /// try/finally makes base.Dispose run even if the release throws.
      /// </summary>
      [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
      protected override void Dispose(bool disposing)
      {
                  if (disposing)
         {
            try
            {
               ReleaseManagedResources();
            }
            finally
            {
               base.Dispose(disposing);
            }
         }
         else
         {
            try
            {
               ReleaseUnmanagedResources();
            }
            finally
            {
               base.Dispose(disposing);
            }
         }


      }


   }
   public partial class Query : JObject, IQuery<ZalviRo.Google.Visualization.DataSource.Query.JNI.Query>
   {

      public Query()

      {}

      protected new void dispose(bool disposing)
      {
         base.dispose(disposing);
      }


      /// <summary>
      /// Returns the wrapper itself, as GetUnderlyingDataTable does for DataTable.
      /// </summary>
      public virtual object GetUnderlyingQuery()
      {
         object vRet
            = this;
         return vRet;
      }

      public virtual ZalviRo.Google.Visualization.DataSource.Query.JNI.Query
         GetUnderlyingQuery2()
      {
         ZalviRo.Google.Visualization.DataSource.Query.JNI.Query vRet
            = this;
         return vRet;
      }


      /// <summary>
      /// Explicit IQuery&lt;Query&gt; implementation delegating to GetUnderlyingQuery2, so
      /// overrides of that method apply here too.
      /// </summary>
      ZalviRo.Google.Visualization.DataSource.Query.JNI.Query
         ZalviRo.Google.Visualization.DataSource.Query.IQuery<ZalviRo.Google.Visualization.DataSource.Query.JNI.Query>.GetUnderlyingQuery()
      {
         ZalviRo.Google.Visualization.DataSource.Query.JNI.Query vRet
            = GetUnderlyingQuery2();
         return vRet;
      }


      /// <summary>
      /// Same pattern as DataTable.Dispose: managed release on explicit dispose, unmanaged release
      /// from the finalizer, base.Dispose always run afterwards.
      /// </summary>
      [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
      protected override void Dispose(bool disposing)
      {
                  if (disposing)
         {
            try
            {
               ReleaseManagedResources();
            }
            finally
            {
               base.Dispose(disposing);
            }
         }
         else
         {
            try
            {
               ReleaseUnmanagedResources();
            }
            finally
            {
               base.Dispose(disposing);
            }
         }


      }


   }
   public partial class QueryHelper : JObject, IQueryHelper<ZalviRo.Google.Visualization.DataSource.Query.JNI.Query, ZalviRo.Google.Visualization.DataSource.Query.JNI.DataTable>
   {
      protected bool m_disposed;


      protected JniEnv m_jniEnv;


      protected JClass m_cls;


      protected JObject m_obj;


      /// <summary>
      /// Method IDs are resolved once in the constructor and belong to m_cls.
      /// </summary>
      protected JMethodID m_parseAndExecute;


      protected JMethodID m_load;


      protected JMethodID m_parse;


      protected JMethodID m_execute;


      /// <summary>
      /// Second executeQuery overload: the first argument is a Java DataTable, where m_execute
      /// takes the table as a JSON String.
      /// </summary>
      protected JMethodID m_execute2;


      public QueryHelper(JniEnv jniEnv)
      {
         m_disposed
            = false;
         // Initialize Members to nullptr
         // Copy arguments
         bool HadError
            = false;
         try
         {
         // Every handle is nulled before any JNI lookup, so a failure partway leaves the
         // unresolved fields null when dispose runs.
         m_jniEnv
            = null;
         m_cls
            = null;
         m_obj
            = null;
         m_parseAndExecute
            = null;
         m_load
            = null;
         m_parse
            = null;
         m_execute
            = null;
         m_execute2
            = null;
         m_jniEnv  = jniEnv;
         try
         {
            // JNI class names use slashes instead of dots.
            m_cls
               = jniEnv.FindClass(@"zalviro/google/visualization/datasource/query/Helper");
            // JNI signature: two String parameters, String result.
            m_parseAndExecute
               = m_cls.GetMethodID(@"parseAndExecuteQuery",
                                   @"(Ljava/lang/String;Ljava/lang/String;)Ljava/lang/String;");
            m_load  = m_cls.GetMethodID(@"loadJson", @"(Ljava/lang/String;)Lcom/google/visualization/datasource/datatable/DataTable;");
            m_parse  = m_cls.GetMethodID(@"parseQuery", @"(Ljava/lang/String;)Lcom/google/visualization/datasource/query/Query;");
            m_execute
               = m_cls.GetMethodID(@"executeQuery",
                                   @"(Ljava/lang/String;Lcom/google/visualization/datasource/query/Query;)Ljava/lang/String;");
            m_execute2
               = m_cls.GetMethodID(@"executeQuery",
                                   @"(Lcom/google/visualization/datasource/datatable/DataTable;Lcom/google/visualization/datasource/query/Query;)Ljava/lang/String;");
            // The Java instance is created only after all method IDs have resolved.
            m_obj  = m_cls.CreateInstance();
         }
         catch (Exception)
         {
            // Cleanup Members
            dispose(true);
            // A bare throw keeps the original stack trace of the JNI failure.
            throw;
         }

            // Reached only when the inner block finishes without throwing; if an exception leaves
            // it, HadError stays false and the finally block calls base.Dispose(true) before the
            // exception propagates.
            HadError  = true;
         }
         finally 
         {
            if (!HadError) 
            {
               base.Dispose(true);
            }
            
         } 

      }


      public virtual ZalviRo.Google.Visualization.DataSource.Query.IDataTable
          LoadJson(string json)
      {
         ZalviRo.Google.Visualization.DataSource.Query.IDataTable
            vRet = _LoadJson(json);
         return vRet;
      }


      public virtual ZalviRo.Google.Visualization.DataSource.Query.IQuery
          Parse(string tq)

      {
         ZalviRo.Google.Visualization.DataSource.Query.IQuery vRet
            = _Parse(tq);
         return vRet;
      }


      public virtual ZalviRo.Google.Visualization.DataSource.Query.IDataTable
         ExecuteIntoDT(string json,
                       ZalviRo.Google.Visualization.DataSource.Query.IQuery iq)

      {
         // The cast throws InvalidCastException when iq does not implement IQuery<JNI.Query>, for
         // example a query built by another implementation; a null iq passes the cast unchanged.
         ZalviRo.Google.Visualization.DataSource.Query.IDataTable vRet
            = _ExecuteIntoDT(json, (IQuery<ZalviRo.Google.Visualization.DataSource.Query.JNI.Query>)iq);
         return vRet;
      }


      public virtual ZalviRo.Google.Visualization.DataSource.Query.IDataTable
         ExecuteIntoDT(ZalviRo.Google.Visualization.DataSource.Query.IDataTable idt,
                       ZalviRo.Google.Visualization.DataSource.Query.IQuery iq)

      {
         // Both arguments must be JNI-backed objects, or the casts throw InvalidCastException.
         ZalviRo.Google.Visualization.DataSource.Query.IDataTable vRet
            = _ExecuteIntoDT((IDataTable<ZalviRo.Google.Visualization.DataSource.Query.JNI.DataTable>)idt, (IQuery<ZalviRo.Google.Visualization.DataSource.Query.JNI.Query>)iq);
         return vRet;
      }


      /// <summary>
      /// Returns the result as a string rather than as an IDataTable.
      /// </summary>
      public virtual string Execute(string json,
                                        ZalviRo.Google.Visualization.DataSource.Query.IQuery iq)

      {
         string vRet
            = _Execute(json, (IQuery<ZalviRo.Google.Visualization.DataSource.Query.JNI.Query>)iq);
         return vRet;
      }


      public virtual string Execute(ZalviRo.Google.Visualization.DataSource.Query.IDataTable idt,
                                        ZalviRo.Google.Visualization.DataSource.Query.IQuery iq)

      {
         string vRet
            = _Execute((IDataTable<ZalviRo.Google.Visualization.DataSource.Query.JNI.DataTable>)idt, (IQuery<ZalviRo.Google.Visualization.DataSource.Query.JNI.Query>)iq);
         return vRet;
      }


      /// <summary>
      /// Takes the query as raw text tq, so no IQuery has to be built by Parse first.
      /// </summary>
      public virtual string ParseAndExecute(string json,
                                                string tq)

      {
         string vRet
            = _ParseAndExecute(json, tq);
         return vRet;
      }


      /// <summary>
      /// Same dispose pattern as DataTable and Query.
      /// </summary>
      [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
      protected override void Dispose(bool disposing)
      {
                  if (disposing)
         {
            try
            {
               ReleaseManagedResources();
            }
            finally
            {
               base.Dispose(disposing);
            }
         }
         else
         {
            try
            {
               ReleaseUnmanagedResources();
            }
            finally
            {
               base.Dispose(disposing);
            }
         }


      }


   }
}
