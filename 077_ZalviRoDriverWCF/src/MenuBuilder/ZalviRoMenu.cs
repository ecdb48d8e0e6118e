using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZalviRo.Driver.WCF.MenuBuilder
{
    /// <summary>
    /// keep track of the menu 'roots' and global count incrementing count
    /// </summary>
    [DataContract]
    public struct ZalviRoMenu
    {
        /// <summary>
        /// keep track of the next item id to use
        /// </summary>
        [DataMember]
        public long NextItemID;

        /// <summary>
        /// Root item the main represntation. The others root items are childs of this one
        /// </summary>
        [DataMember]
        public ZalviRoMenuItem RootItem;
    }
    
    /// <summary>
    /// represents all informations recorded on a
    /// menu item
    /// </summary>
    [DataContract]
    public struct ZalviRoMenuItem
    {
        /// <summary>
        /// item's id
        /// parent &amp; child item struct
        /// </summary>
        [DataMember]
        public long ItemID;

        /// <summary>
        /// Label shown for the node. ZalviRoMenuItem is a struct, so assigning it copies value
        /// fields, but copies share the same subItems list and arrays. In a default instance,
        /// subItems, OutputFormats and ConfigAliases are null.
        /// </summary>
        [DataMember]
        public String Alias;

        /// <summary>
        /// represents the item type
        /// </summary>
        [DataMember]
        public _MenuItemType ItemType;

        /// <summary>
        /// item visibility - 
        /// If false the node appear in darkgrey
        /// </summary>
        [DataMember]
        public bool bVisible;

        /// <summary>
        /// child nodes of an item if any
        /// </summary>
        [DataMember]
        public List<ZalviRoMenuItem> subItems;

        /// <summary>
        /// The custom icon to use is defined, if empty a default one is put (depends on the
        /// itemType
        /// </summary>
        [DataMember]
        public string customIco;

        /// <summary>
        /// parent item ref
        /// </summary>
        [DataMember]
        public long ParentItemID;
        
        /// <summary>
        /// Web Vision project name
        /// </summary>
        [DataMember]
        public String WFVProject;

        /// <summary>
        /// query or report name
        /// </summary>
        [DataMember]
        public String QueryOrReportName;

        /// <summary>
        /// Output format(s) prefined.
        /// </summary>
        [DataMember]
        public ZalviRoOutputFormat[] OutputFormats;

        /// <summary>
        /// true to include html interactive content in the export list
        /// </summary>
        [DataMember]
        public bool bHTML;

        /// <summary>
        /// true to include PDF in the export format list
        /// </summary>
        [DataMember]
        public bool bPDF;

        /// <summary>
        /// Exported file usually the item's Alias
        /// </summary>
        [DataMember]
        public String Filename;

        /// <summary>
        /// MimeType for reconstructed link
        /// </summary>
        [DataMember]
        public String MimeType;

        /// <summary>
        /// URL to point to a website
        /// </summary>
        [DataMember]
        public String Url;

        /// <summary>
        /// choose where to open the url: 0:Self, 1:NewWindow, 2:Parent, 3:Top
        /// </summary>
        [DataMember]
        public String Target;

        /// <summary>
        /// bSSDLink and SSDLinkKey are separate data members, and nothing in this struct ties them
        /// together. Set them consistently.
        /// </summary>
        [DataMember]
        public bool bSSDLink;

        [DataMember]
        public String SSDLinkKey;

        /// <summary>
        /// Physical file/directory path pointed by this menu item
        /// </summary>
        [DataMember]
        public String PhysicalPath;

        // ------------ special attributes requiered by MenuBuilder ------
        // ------------ PIMS v3.4 R2 ------------

        /// <summary>
        /// display file subfolders aswell
        /// </summary>
        [DataMember]
        public bool bDisplaySubFolders;

        /// <summary>
        /// used mainly by custom PIMS item node - hide the whole folder in the web menu
        /// if no export file match. Default is false.
        /// </summary>
        [DataMember]
        public bool bHideEmptyFolders;
        
        /// <summary>
        /// file mask to be used for show
        /// </summary>
        [DataMember]
        public String ShowFilesMask;
		
		/// <summary>
        /// file mask to be used for hide
        /// </summary>
        [DataMember]
        public String HideFilesMask;

        /// <summary>
        /// Hide exported file(s) extension in the item's alias name
        /// </summary>
        [DataMember]
        public bool bHideExtension;

        /// <summary>
        /// specify that query or report is under a WebVision folder or 
        /// a report type folder
        /// </summary>
        [DataMember]
        public bool bShowBuilderProjectAsFolder;

        /// <summary>
        /// specify that query under a query type folder or
        /// report type folder. In any cases, the same menu node will 
        /// point to query, report or cube exported file.
        /// </summary>
        [DataMember]
        public bool bShowBuilderItemTypeAsFolder;

        /// <summary>
        /// If true, the file server will add a special flag (when exporting xlsx to 
        /// force to host the model in EXCEL 2007 PivotTables or XLSX mode
        /// </summary>
        [DataMember]
        public bool bExcel2007PT;
        
        /// <summary>
        /// If true, the file server will add a special flag (when exporting xlsx to 
            /// force EXCEL 2010 to host the model in  the Roambi mode.
        /// </summary>
        [DataMember]
        public bool bExcelRoambi;

        /// <summary>
        /// If true, the file server will add a special flag (when exporting xls to 
            /// force EXCEL 2010 to host the MS-Office spreadsheet Components (aka OWC, deprecated).
        /// </summary>
        [DataMember]
        public bool bOWC;

        // multiple saved queries to dynamically create date time based alias

		/// <summary>
		/// create and display one folder per year
		/// </summary>
		[DataMember]
		public bool bShowFolderAsCalendar;
		/// <summary>
		/// this is the pattern to be used ti match daily_yyyymmdd.xml file
		/// </summary>
		[DataMember]
		public String DailyFilePattern;
		
		/// <summary>
		/// this is the pattern to be used to match monthly_yyyymm.xml file
		/// </summary>
		[DataMember]
		public String MonthlyFilePattern;
		
		/// <summary>
		/// this is the pattern to be used to match yearly_yyyy.xml file
		/// </summary>
		[DataMember]
		public String YearlyFilePattern;
		
        /// <summary>
        /// This struct enforces no rule between the ConfigAliases list and the bAllConfigAlias
        /// flag.
        /// </summary>
        [DataMember]
        public string[] ConfigAliases;

        [DataMember]
        public bool bAllConfigAlias;

        /// <summary>
        /// Like every bool here, this is false in a new or zero-initialized item.
        /// </summary>
        [DataMember]
        public bool bHideLocalDataSources;
    }
    
    /// <summary>
    /// Called in the local BuilderManager class to list export/output format 
    /// to choose for custom menu items
    /// </summary>
    [DataContract]
    public struct ZalviRoOutputFormat
    {
        /// <summary>
        /// header string used only for menu display
        /// </summary>
        [DataMember]
        public String OutFormat;

        /// <summary>
        /// value of the R7 format in one of XML, CSV, TXT, HTML, XLS, or PDF
        /// </summary>
        [DataMember]
        public String OutType;

        /// <summary>
        /// template(stylesheet) to use for transformation (if any)
        /// </summary>
        [DataMember]
        public String TemplateFile;

        /// <summary>
        /// for HTML export this points to the TOC or TORC
        /// </summary>
        [DataMember]
        public String Topic;
    }
    
    /// <summary>
    /// There is no [DataContract] on this enum, so the WCF serializer writes members by name.
    /// Renaming a member breaks exchanged or saved menus, and renumbering breaks any code that
    /// casts the values.
    /// </summary>
    public enum _MenuItemType
    {
        /// <summary>
        /// Value carried by ItemType in a new or zero-initialized ZalviRoMenuItem.
        /// </summary>
        Unknown         = 0,
        Folder          = 1,
        Query           = 2,
        Report          = 3,
        Cube            = 4,
        /// <summary>
        /// The static variants keep the order of Query, Report and Cube: static = base + 3. For
        /// example, StaticCube 7 = Cube 4 + 3.
        /// </summary>
        StaticQuery     = 5,
        StaticReport    = 6,
        StaticCube      = 7,
        LinkFile        = 8,
        URL             = 9,
        SharedFolder    = 10,
        WebVision       = 11
    }
}
