<%@ WebService Language="C#" Class="Sales" %>
// A small SOAP service to call (stand-in for the portal's .asmx services): customers and their
// orders, kept in memory.
using System;
using System.Linq;
using System.Web.Services;

public class Customer
{
    public int Id;
    public string Name;
    public string Country;
    public DateTime Since;
}

[WebService(Namespace = "http://tempuri.org/")]
public class Sales : WebService
{
    private static readonly Customer[] customers =
    {
        new Customer { Id = 1, Name = "Durand", Country = "FR", Since = new DateTime(2019, 3, 1) },
        new Customer { Id = 2, Name = "Meyer", Country = "DE", Since = new DateTime(2020, 7, 15) },
        new Customer { Id = 3, Name = "Martin", Country = "FR", Since = new DateTime(2021, 1, 4) },
    };

    [WebMethod(Description = "Customers of a country (all when empty)")]
    public Customer[] GetCustomers(string country)
    {
        return customers.Where(c => string.IsNullOrEmpty(country) || c.Country == country).ToArray();
    }

    [WebMethod(Description = "Number of customers")]
    public int CountCustomers()
    {
        return customers.Length;
    }
}
