-- Schema of the CnDOAuth2 database of the OAuth2 server (SQLite), created when the database file
-- holds no table. One table per entity of CnDOAuth2Entities.
CREATE TABLE Clients (Client_ID INTEGER PRIMARY KEY, Client nvarchar(255) NOT NULL, Secret nvarchar(255));
CREATE TABLE OAuth2GrantTypes (OAuth2GrantType_ID INTEGER PRIMARY KEY, OAuth2GrantType nvarchar(255) NOT NULL);
CREATE TABLE OAuth2ResponseTypes (OAuth2ResponseType_ID INTEGER PRIMARY KEY, OAuth2ResponseType nvarchar(255) NOT NULL);
CREATE TABLE GrantTypes (GrantType_ID INTEGER PRIMARY KEY, Client_ID int NOT NULL, OAuth2GrantType_ID int NOT NULL);
CREATE TABLE ResponseTypes (ResponseType_ID INTEGER PRIMARY KEY, Client_ID int NOT NULL, OAuth2ResponseType_ID int NOT NULL);
CREATE TABLE RedirectUris (RedirectUri_ID INTEGER PRIMARY KEY, Client_ID int NOT NULL, RedirectUri nvarchar(4000) NOT NULL);
CREATE TABLE AccessTokens (AccessToken_ID INTEGER PRIMARY KEY, Client_ID int NOT NULL, AccessToken blob NOT NULL, ExpirationTimeUTC datetime NOT NULL, UserId nvarchar(255), AuthMode int NOT NULL, Scope nvarchar(4000), Password nvarchar(1024));
CREATE TABLE RefreshTokens (RefreshToken_ID INTEGER PRIMARY KEY, Client_ID int NOT NULL, RefreshToken blob NOT NULL, ExpirationTimeUTC datetime NOT NULL, UserId nvarchar(255), AuthMode int NOT NULL, Scope nvarchar(4000), Password nvarchar(1024));
