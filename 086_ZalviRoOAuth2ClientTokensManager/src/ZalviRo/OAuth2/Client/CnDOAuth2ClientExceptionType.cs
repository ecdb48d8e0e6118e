namespace ZalviRo.OAuth2.Client
{
    /// <summary>
    /// What went wrong in the OAuth2 client; Generic when nothing more precise is known.
    /// </summary>
    public enum CnDOAuth2ClientExceptionType
    {
        Generic = 0,
        FacilityNotFound,
        RefreshTokenNotAvailable,
    }
}
