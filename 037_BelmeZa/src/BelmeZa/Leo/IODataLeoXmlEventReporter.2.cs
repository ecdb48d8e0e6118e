/*
 * Declares a disposable reporter that is started with one request's details (user, client address,
 * destination, URL, project path, item and menu path) and then stopped, with each call carrying a
 * severity.
 */
using System;
using System.Security.Principal;
//
using ZalviRo.LEO;

namespace BelmeZa.Leo
{
  internal interface IODataLeoXmlEventReporter : IDisposable
  {
    void Start(string user,
               string clientIp,
               string destination,
               string url,
               string projectPath,
               string itemName,
               string menuPath,
               int itemType = 1,
               D7LOGSeverity severity = D7LOGSeverity.d7LOGSeverityInformation,
               string description = "OData Request");
    void Stop(D7LOGSeverity severity = D7LOGSeverity.d7LOGSeverityInformation);
  }
} //namespace BelmeZa.Leo
