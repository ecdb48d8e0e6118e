namespace ZalviRo.OAuth2.Client.Common
{
}
