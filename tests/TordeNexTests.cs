using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using d7vnrtEXLib;
using Xunit;
using ZalviRo.MS.OData.Provider.RENRINO;

namespace Backend.Tests
{
    /// <summary>The publishing tool (003): its form stores the ticked queries of a project in the OData cache (060) and removes them.</summary>
    [Collection("Windows Forms")] // libgdiplus under Mono is not thread-safe: one window at a time; the OData cache tests that set the same static connection string share it
    public class TordeNexTests : IDisposable
    {
        readonly string _dir = Path.Combine(Path.GetTempPath(), "tordenex-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
        }

        [Fact]
        public void StoreButtonPublishesTheTickedQueryAndRemovesItWhenUnticked()
        {
            // The cache's Entity Framework model, named res://*, makes EF look for an ASP.NET host: that starts
            // System.Web's runtime, which makes the domain's configuration the web one. The form runs in a domain
            // of its own, so the other tests keep the tests' App.config.
            AppDomain domain = TestDomain.Create("TordeNexTests");
            string[] fields;
            object ticked;
            int left;
            // The domain is left loaded: under Mono, unloading a domain that built an OData model (Microsoft.OData.Edm)
            // may crash the next model built in this domain.
            domain.DoCallBack(StoreAndRemoveInAFormOfItsOwn);
            fields = (string[])domain.GetData("fields");
            ticked = domain.GetData("ticked");
            left = (int)domain.GetData("left");

            Assert.Equal(new[] { "Customers/id", "Customers/name" }, fields);
            Assert.Equal(true, ticked);
            Assert.Equal(0, left);
        }

        static void StoreAndRemoveInAFormOfItsOwn()
        {
            using (var test = new TordeNexTests())
                test.StoreAndRemove();
        }

        void StoreAndRemove()
        {
            Directory.CreateDirectory(_dir);
            var wfv = Path.Combine(_dir, "Sales.wfv");
            File.WriteAllText(wfv, "<project database=\"sales.db\"><metadata><meta name=\"WebPortalURL\">http://127.0.0.1/dvweb/</meta>" +
                "<meta name=\"WebPortalPath\">?__ma=Demo&amp;__mi=7&amp;__rp=Sales.wfv</meta></metadata>" +
                "<query name=\"Customers\"><sql>SELECT id, name FROM customer</sql><column name=\"id\" type=\"long\"/><column name=\"name\" type=\"string\" length=\"20\"/></query>" +
                "<query name=\"Orders\"><sql>SELECT num FROM orders</sql><column name=\"num\" type=\"long\"/></query></project>");
            var db = Path.Combine(_dir, "cndodata.db");
            OrmCacheDatabase.Create(db);
            IZalviRoProject project = new CnDvnrtEX().GetProject();
            project.Open(wfv);

            using (var form = new TordeNex.Form1())
            {
                // the form read the settings' cache connection; this test's database replaces it
                OrmCacheDatabase.Use(db);
                var nameSpace = project.GetODataStartNameSpace();
                // what loading the project leaves in the form (the manager program that hands the project over is not run here)
                Set(form, "_project", project);
                Load(form, project, nameSpace);

                var items = (DataTable)Get(form, "_projectItems");
                items.Select("Name = 'Customers'").Single()["ODataSchema"] = true;
                Click(form, "PB_STORE_SCHEMA_Click");
                var fields = (DataTable)Call(form, "GetExistingFieldsForODataNameSpace", nameSpace);
                AppDomain.CurrentDomain.SetData("fields", fields.AsEnumerable().Select(r => r["EntityName"] + "/" + r["Name"]).ToArray());

                Load(form, project, nameSpace);
                items = (DataTable)Get(form, "_projectItems");
                AppDomain.CurrentDomain.SetData("ticked", items.Select("Name = 'Customers'").Single()["ODataSchema"]);
                items.Select("Name = 'Customers'").Single()["ODataSchema"] = false;
                Click(form, "PB_STORE_SCHEMA_Click");
                AppDomain.CurrentDomain.SetData("left", ((DataTable)Call(form, "GetExistingEntitiesForODataNameSpace", nameSpace)).Rows.Count);
            }
        }

        static void Load(object form, IZalviRoProject project, string nameSpace)
        {
            var items = (DataTable)Call(form, "AddAndUpdateODataSchemaFlagColumn", nameSpace, project.ToDataTable(),
                Call(form, "GetExistingEntitiesForODataNameSpace", nameSpace), false);
            Set(form, "_projectItemsCurrentlyInODataDB", items.Copy());
            Set(form, "_projectItems", items);
            var ds = new DataSet();
            ds.Tables.Add(items);
            Set(form, "_ds", ds);
        }

        // The handler shows a message box on failure: it runs aside, and a test that waits too long fails.
        static void Click(object form, string handler)
        {
            var task = Task.Run(() => Call(form, handler, null, EventArgs.Empty));
            Assert.True(task.Wait(TimeSpan.FromSeconds(60)), handler + " did not end (a message box?)");
        }

        static object Call(object o, string name, params object[] args) =>
            o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, args);

        static object Get(object o, string name) =>
            o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);

        static void Set(object o, string name, object value) =>
            o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value);
    }
}
