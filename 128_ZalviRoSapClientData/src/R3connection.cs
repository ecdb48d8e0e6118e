/*
 * Extends the ERPConnect connection with the catalogs, browsers and comment providers that other
 * parts of this library reach through it. The constructor builds the definition caches for cubes,
 * queries and RFCs, passing this connection to each. It also builds the table and column comment
 * providers over CommentsProvidersHelper instances. Browsers and user group descriptions are
 * created on first use and then reused. As its own IR3connectionProvider, the connection can be
 * handed to code that expects a provider.
 */
using ZalviRo.Sap.Client.Data.Catalog;
using ZalviRo.Sap.Client.Data.Catalog.Caching;
using ZalviRo.Sap.Client.Data.Cubes.Catalog;
using ZalviRo.Sap.Client.Data.InfoAreas;
using ZalviRo.Sap.Client.Data.Queries;
using ZalviRo.Sap.Client.Data.Queries.Catalog;
using ZalviRo.Sap.Client.Data.Rfc.Catalog;
using ERPConnect;
using ZalviRo.Data.Catalog.Generic;
using ZalviRo.dordelix.Diagnostics;
using ZalviRo.Sap.Client.Data.Links;
using ZalviRo.Web.Services.Client.Data.Ddi.IDdi;

namespace ZalviRo.Sap.Client.Data;

public class R3connection : R3Connection, IR3connectionProvider
{
    private Cubes.Catalog.DefinitionCache sapCubeDefinitionCache;
    private Queries.Catalog.DefinitionCache sapQueryDefinitionCache;
    private Rfc.Catalog.DefinitionCache sapRfcDefinitionCache;
    private ITablesCommentProvider rfcCommentProvider;
    private IColumnsCommentProvider rfcColumnsCommentProvider;
    private InfoAreaBrowser? infoAreaBrowser;
    private CubeBrowser? cubeBrowser;
    private ODSBrowser? odsBrowser;
    private InfoObjectBrowser? infoObjectBrowser;
    private UsersGroupDescriptions? usersGroupsDescriptionsEnglish;
    private UsersGroupDescriptions? usersGroupsDescriptions;
    private Catalog.Caching.Caches catalogCache;
    private ITablesDefinitionCache genericCatalogCache;
    private TraceHelper traceHelper = new();

    /// <summary>
    /// ConfigurationName is set before the caches and providers receive this. Each comment provider
    /// gets its own CommentsProvidersHelper, and the column provider is also given the table
    /// provider.
    /// </summary>
    public R3connection(string configurationName)
    {
        ConfigurationName = configurationName;

        sapCubeDefinitionCache = new Cubes.Catalog.DefinitionCache(this);
        sapQueryDefinitionCache = new Queries.Catalog.DefinitionCache(this);
        sapRfcDefinitionCache = new Rfc.Catalog.DefinitionCache(this);
        rfcCommentProvider = new Web.Services.Client.Data.Ddi.IDdi.Sap.TablesCommentProviderBase
            (new CommentsProvidersHelper(this));
        rfcColumnsCommentProvider = new Web.Services.Client.Data.Ddi.IDdi.Sap.ColumnsCommentProviderBase
            (new CommentsProvidersHelper(this), rfcCommentProvider);
        catalogCache = new();
        genericCatalogCache = new ITablesDefinitionCacheImpl();
    }

    public string ConfigurationName { get; set; }

    public Cubes.Catalog.DefinitionCache SapCubeDefinitionCache => sapCubeDefinitionCache;
    public Queries.Catalog.DefinitionCache SapQueryDefinitionCache => sapQueryDefinitionCache;
    public Rfc.Catalog.DefinitionCache SapRfcDefinitionCache => sapRfcDefinitionCache;
    public ITablesCommentProvider RfcCommentProvider => rfcCommentProvider;
    public IColumnsCommentProvider RfcColumnsCommentProvider => rfcColumnsCommentProvider;

    /// <summary>
    /// Created on first access and cached in the field, so every later call returns the same
    /// browser. The other browser and description properties follow the same pattern.
    /// </summary>
    public InfoAreaBrowser InfoAreaBrowser
    {
        get
        {
            if (null == infoAreaBrowser)
                infoAreaBrowser = new InfoAreaBrowser(this);
            return infoAreaBrowser;
        }
    }

    public CubeBrowser CubeBrowser
    {
        get
        {
            if (null == cubeBrowser)
                cubeBrowser = new CubeBrowser(this);
            return cubeBrowser;
        }
    }

    public ODSBrowser OdsBrowser
    {
        get
        {
            if (null == odsBrowser)
                odsBrowser = new ODSBrowser(this);
            return odsBrowser;
        }
    }

    public InfoObjectBrowser InfoObjectBrowser
    {
        get
        {
            if (null == infoObjectBrowser)
                infoObjectBrowser = new InfoObjectBrowser(this);
            return infoObjectBrowser;
        }
    }

    public UsersGroupDescriptions UsersGroupsDescriptions
    {
        get
        {
            if (null == usersGroupsDescriptions)
                usersGroupsDescriptions = new UsersGroupDescriptions(this);
            return usersGroupsDescriptions;
        }
    }

    /// <summary>
    /// Same as UsersGroupsDescriptions, but built with the extra arguments "E" and true, and held
    /// in a separate field so both variants can exist at once.
    /// </summary>
    public UsersGroupDescriptions UsersGroupsDescriptionsEnglish
    {
        get
        {
            if (null == usersGroupsDescriptionsEnglish)
                usersGroupsDescriptionsEnglish = new UsersGroupDescriptions(this, "E", true);
            return usersGroupsDescriptionsEnglish;
        }
    }

    /// <summary>
    /// Always false for this connection type.
    /// </summary>
    public bool CacheMetadata => false;
    public TraceHelper TraceHelper => traceHelper;
    public Catalog.Caching.Caches CatalogCache => catalogCache;
    public ITablesDefinitionCache GenericCatalogCache => genericCatalogCache;

    /// <summary>
    /// Returns this instance, which meets the provider contract without a separate wrapper.
    /// </summary>
    public R3connection GetR3connection()
    {
        return this;
    }
}
