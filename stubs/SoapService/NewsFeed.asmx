<%@ WebService Language="C#" Class="NewsFeed" %>
// Stand-in for the maker's news-feed SOAP service (NewsFeedSoap, read by the portal's DWNewsFeedCache for
// /Support.aspx and /TermsConditions.aspx): serves the news items and the support partner of NewsFeed.xml,
// beside this file. An item with a Lcid attribute goes only to callers asking in that language.
using System;
using System.Globalization;
using System.Linq;
using System.Web.Hosting;
using System.Web.Services;
using System.Xml.Linq;

public class ZalviRoNews
{
    public string Id;
    public DateTime PubDate;
    public string Link;
    public string Title;
    public string Description;
    public string ImageUrl;
    public string Category;
}

public class PartnerInfo
{
    public string CompanyName;
    public string Address1;
    public string Address2;
    public string PostalCode;
    public string City;
    public string Country;
    public string SiteURL;
    public string Contact;
    public string Phone;
    public string Email;
}

public class ZalviRoFeed
{
    public ZalviRoNews[] AdminNews;
    public ZalviRoNews[] UserNews;
    public PartnerInfo Partner;
}

[WebService(Namespace = "http://newsfeed.cylator.example")]
public class NewsFeed : WebService
{
    [WebMethod(Description = "The product news (for administrators and for users) and the support partner")]
    public ZalviRoFeed GetProductNews(string code, int lcid)
    {
        XElement file = XElement.Load(HostingEnvironment.MapPath("~/NewsFeed.xml"));
        Func<string, ZalviRoNews[]> news = audience => file.Elements("News")
            .Where(n => (string)n.Attribute("For") == audience && (n.Attribute("Lcid") == null || (int)n.Attribute("Lcid") == lcid))
            .Select(n => new ZalviRoNews
            {
                Id = (string)n.Attribute("Id"),
                PubDate = DateTime.Parse((string)n.Attribute("PubDate"), CultureInfo.InvariantCulture),
                Link = (string)n.Attribute("Link"),
                Title = (string)n.Attribute("Title"),
                Description = n.Value,
                ImageUrl = (string)n.Attribute("ImageUrl"),
                Category = (string)n.Attribute("Category"),
            })
            .OrderByDescending(n => n.PubDate).ToArray();
        XElement p = file.Element("Partner");
        return new ZalviRoFeed
        {
            AdminNews = news("admin"),
            UserNews = news("user"),
            Partner = new PartnerInfo
            {
                CompanyName = (string)p.Attribute("CompanyName"), Address1 = (string)p.Attribute("Address1"),
                Address2 = (string)p.Attribute("Address2"), PostalCode = (string)p.Attribute("PostalCode"),
                City = (string)p.Attribute("City"), Country = (string)p.Attribute("Country"), SiteURL = (string)p.Attribute("SiteURL"),
                Contact = (string)p.Attribute("Contact"), Phone = (string)p.Attribute("Phone"), Email = (string)p.Attribute("Email"),
            },
        };
    }
}
