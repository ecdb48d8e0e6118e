/*
 * Code-behind for an AJAX dashboard page with six grids of server metrics: CPU, memory, handles,
 * DDI query, DDI connect and connection cache. A timer tick or the refresh button calls
 * UpdateView, which stamps the time and calls LoadGridViewData. LoadGridViewData binds each grid
 * from its own static cache, so every page instance shares the cached snapshots. Page_Load only
 * checks access and, on a non-postback request, stores a new GUID in view state. The hidden field
 * carries a working value to and from the browser between calls.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalviRo.Data.Microsoft.EntityDataReader;

using ZalviRo.Server.Metrics;
using ZalviRo.Core.Win32;
using DVWEB.Metrics.Caching;

namespace DVWEB.Metrics
{
    public partial class Dashboard : System.Web.UI.Page
    {
        /// <summary>
        /// There is one static cache per grid. The two DDI caches share a type but are kept apart
        /// because both use the key "mykey" and are built with different category strings.
        /// </summary>
        private static MetricsCache<ZalviRoServerProcessCPUMetrics> _cacheZalviRoServerProcessCPUMetrics = new MetricsCache<ZalviRoServerProcessCPUMetrics>();
        private static MetricsCache<ConnectionCacheMetrics> _cacheConnectionCacheMetrics = new MetricsCache<ConnectionCacheMetrics>();
        private static MetricsCache<ConnectionCacheDdiMetrics> _cacheConnectionCacheDdiQueryMetrics = new MetricsCache<ConnectionCacheDdiMetrics>();
        private static MetricsCache<ConnectionCacheDdiMetrics> _cacheConnectionCacheDdiConnectMetrics = new MetricsCache<ConnectionCacheDdiMetrics>();
        private static MetricsCache<ZalviRoServerProcessHandleMetrics> _cacheZalviRoServerHandleMetrics = new MetricsCache<ZalviRoServerProcessHandleMetrics>();
        private static MetricsCache<ZalviRoServerProcessMemoryMetrics> _cacheZalviRoServerProcessMemoryMetrics = new MetricsCache<ZalviRoServerProcessMemoryMetrics>();

        static bool _first = true;

        /// <summary>
        /// Instance fields live for one request only, so this guard only stops re-entry within the
        /// same page object.
        /// </summary>
        private bool _working = false;
        private int _counter;

        protected void Page_Load(object sender, EventArgs e)
        {
	        bool usingAccessKey;
	        if (!MetricsCommon.IsAccessKeyValidOrIsZalviRoSuperAdmin(Context, out usingAccessKey))
		          return;
              
				// Only the first GET creates the key; postbacks keep the value already stored in
				// view state.
				if (!IsPostBack)
				{
					ViewState["key"] = Guid.NewGuid().ToString();
				}
        }

        protected void UpdateView()
        {
            // Prefixing "0" lets an empty hidden field parse as 0: "" becomes "0", while "7"
            // becomes "07" and parses as 7.
            int updateCount = int.Parse("0" + workingHiddenField.Value);

            //
            // The _working bool won't normally persist between different server calls when using AJAX, since the server-side object is destroyed when the response to one browser
            // call is sent to the brower. The _working check is there just for extra safety
            //
            if (_working)
                return;

            _working = true;

            try
            {
                workingHiddenField.Value = 1.ToString(); // Session is one way to share data, but it doesn't work in IE because it lost the Session letting this page return
                string time = DateTime.Now.ToString();
                // The field was just set to "1", so this parses "01" as 1 and _counter becomes 2.
                _counter = int.Parse("0" + workingHiddenField.Value) + 1;

                lblTime1.Text = time;

                LoadGridViewData();
            }
            finally
            {
                _working = false;
                // Runs even if loading throws, so the flag is cleared and the field sent back is
                // "0", overwriting the counter written in LoadGridViewData.
                workingHiddenField.Value = 0.ToString(); // Session is one way to share data, but it doesn't work in IE because it lost the Session letting this page return
            }
        }

        protected void Timer1_Tick(object sender, EventArgs e)
        {
            UpdateView();
        }

        /// <summary>
        /// Binds the six grids in a fixed order and swallows any exception. Grids bound before a
        /// failure show new data, and later ones are not rebound on that call.
        /// </summary>
        private void LoadGridViewData()
        {
            try
            {
                Kernel.OutputDebugString("IN LoadGridViewData():  refreshing data");

                DataTable dt = ZalviRoServerProcessCPUMetrics();
                gridView1.DataSource = dt;
                gridView1.DataBind();

                workingHiddenField.Value = _counter.ToString();

                dt = ZalviRoServerProcessMemoryMetrics();
                gridView3.DataSource = dt;
                gridView3.DataBind();

                dt = ZalviRoServerProcessHandleMetrics();
                gridView6.DataSource = dt;
                gridView6.DataBind();


                DataTable dtPoll = ZalviRoServerDdiQueryMetrics();

                gridView2.DataSource = dtPoll;
                gridView2.DataBind();


                dtPoll = ZalviRoServerDdiConnectMetrics();

                gridView4.DataSource = dtPoll;
                gridView4.DataBind();



                dtPoll = ConnectionCacheMetrics();

                gridView5.DataSource = dtPoll;
                gridView5.DataBind();
            }
            catch (Exception)
            {
            }
        }

        private DataTable ConnectionCacheMetrics()
        {
            // The 20 is the take value, as in the Ddi handler's call; 3 is the cache argument most
            // entries here use.
            return _cacheConnectionCacheMetrics.GetOrUpdate("mykey", () => new ConnectionCacheMetrics(ZalviRo.Server.Metrics.Formatting.Real, 20), 3).ToDataTable();
        }

        private DataTable ZalviRoServerDdiQueryMetrics()
        {
            return _cacheConnectionCacheDdiQueryMetrics.GetOrUpdate("mykey", () => new ConnectionCacheDdiMetrics(ZalviRo.Server.Metrics.Formatting.Real, "Query", 20), 3).ToDataTable();
        }

        private DataTable ZalviRoServerDdiConnectMetrics()
        {
            return _cacheConnectionCacheDdiConnectMetrics.GetOrUpdate("mykey", () => new ConnectionCacheDdiMetrics(ZalviRo.Server.Metrics.Formatting.Real, "Connect", 20), 3).ToDataTable();
        }

        private DataTable ZalviRoServerProcessHandleMetrics()
        {
            return _cacheZalviRoServerHandleMetrics.GetOrUpdate("mykey", () => new ZalviRoServerProcessHandleMetrics(), 3).ToDataTable();
        }

        private DataTable ZalviRoServerProcessMemoryMetrics()
        {
            // Memory passes 15 to the cache where the other grids pass 3.
            return _cacheZalviRoServerProcessMemoryMetrics.GetOrUpdate("mykey", () => new ZalviRoServerProcessMemoryMetrics(), 15).ToDataTable();
        }

       
        private DataTable ZalviRoServerProcessCPUMetrics()
        {
            return _cacheZalviRoServerProcessCPUMetrics.GetOrUpdate("mykey", () => new ZalviRoServerProcessCPUMetrics(), 3).ToDataTable();
        }

        /// <summary>
        /// A manual refresh runs the same path as a timer tick.
        /// </summary>
        protected void refreshClick(object sender, EventArgs e)
        {
            UpdateView();
        }
    }
}
