using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using ZalviRo.OAuth2.Dto;
using ZalviRo.Secure.UserManagement;
using System.Security;

namespace ZalviRo.Driver.WCF.OAuth2
{
    /// <summary>
    /// Description of the OAuth2 auth request from a https browser
    /// </summary>
    [DataContract]
    public struct OAuth2AuthRequest
    {
        /// <summary>
        /// The client_id parameter is required in all flows, including those using redirection URIs.
        /// </summary>
        [DataMember]
        public string client_id;

        /// <summary>
        /// login only online tokens. Each refresh token is associated with the user and the client 
        /// to which it was issued. Using online access is more secure than offline access - 
        /// (This is recommended for server-side applications (such as Amazon Echo) 
        /// that need offline access to Google APIs when the user is not present.)
        /// </summary>
        [DataMember]
        public string access_type;

        /// <summary>
        /// The redirect_uri parameter specifies how the server should redirect back to the application 
        /// after processing the grant request. 
        /// The access token, refresh token, or authorization code is sent to the specified redirect URI.
        /// </summary>
        [DataMember]
        public string redirect_uri;

        /// <summary>
        /// The base scopes to retrieve lists of users and projects is "email". This is 
        /// the only scope allowed for this server
        /// </summary>
        [DataMember]
        public string scope;

        /// <summary>
        /// The response_type parameter specifies the response type. 
        /// For user authentication - it must be code.
        /// </summary>
        [DataMember]
        public string response_type;

        /// <summary>
        /// If why closing then 'consent'.
        /// </summary>
        [DataMember]
        public string prompt;

        /// <summary>
        /// If "auto", then produce refresh_token if access_type=offline 
        /// and user has granted consent otherwise produce refresh_token even without consent
        /// </summary>
        [DataMember]
        public string approval_prompt;

        /// <summary>
        /// Use a csrf token
        /// </summary>
        [DataMember]
        public string state;

        /// <summary>
        /// login_hint can be used to pre-fill the ID of the user. If you don't provide a login_hint value, 
        /// a user will be prompted to enter an ID. You should either pre-fill or include this parameter
        /// </summary>
        [DataMember]
        public string hint;

        /// <summary>
        /// Used to authorize the application to access a profile to gather user profile information
        /// </summary>
        [DataMember]
        public string min_alv;

        /// <summary>
        /// Enhanced security for native apps 
        /// </summary>
        [DataMember]
        public string code_challenge;

        /// <summary>
        /// S256
        /// </summary>
        [DataMember]
        public string code_challenge_method;
    }

    /// <summary>
    /// Used to set user Data for Authentication
    /// </summary>
    [DataContract]
    public struct OAuth2AuthRequestData
    {
        /// <summary>
        /// User Account
        /// </summary>
        [DataMember]
        public String UserId;

        /// <summary>
        /// user's AuthMode
        /// </summary>
        [DataMember]
        public UserAndAuthenticationMode.AuthMode AuthMode;

        /// <summary>
        /// user's password to pass
        /// </summary>
        [DataMember]
        public SecureString Password;

        /// <summary>
        /// All the Request params for authorized user
        /// </summary>
        [DataMember]        
        public String ClientId;
        /// <summary>
        /// Like Password, the secret is a SecureString. The fields below mirror OAuth2AuthRequest
        /// one for one: ClientId = client_id, AccessType = access_type, RedirectUri = redirect_uri,
        /// and so on through CodeChallengeMethod.
        /// </summary>
        [DataMember]
        public SecureString ClientSecret;
        [DataMember]
        public string AccessType;
        [DataMember]
        public string RedirectUri;
        /// <summary>
        /// Has no counterpart in OAuth2AuthRequest, so whoever builds this data must set it. It is
        /// false by default.
        /// </summary>
        [DataMember]
        public bool IsNativeAppRedirectUri;
        [DataMember]
        public string Scope;
        [DataMember]
        public string ResponseType;
        [DataMember]
        public string Prompt;
        [DataMember]
        public string ApprovalPrompt;
        /// <summary>
        /// The client gets the state value back unchanged on the redirect and compares it with the
        /// value it sent.
        /// </summary>
        [DataMember]
        public string State;
        [DataMember]
        public string Hint;
        [DataMember]
        public string MinAlv;
        /// <summary>
        /// PKCE pair. With the S256 method, CodeChallenge is the base64url SHA-256 hash of the
        /// verifier the client later presents. With plain, it equals the verifier.
        /// </summary>
        [DataMember]
        public string CodeChallenge;
        [DataMember]
        public string CodeChallengeMethod;
	}
}
