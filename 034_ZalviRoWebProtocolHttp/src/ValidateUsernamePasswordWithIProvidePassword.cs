/*
 * Validates a username and password by asking the injected IProvidePassword for the expected
 * password and comparing the two strings.
 */
namespace ZalviRo.Web.Protocol.Http
{
    public class ValidateUsernamePasswordWithIProvidePassword : IValidateUsernamePassword
    {
        private IProvidePassword iProvidePassword;

        public ValidateUsernamePasswordWithIProvidePassword(IProvidePassword iProvidePassword)
        {
            this.iProvidePassword = iProvidePassword;
        }

        public bool IgnoreCase  { get; set; }

        public bool Validate(string username, string password)
        {
            string sRightPassword = iProvidePassword.GetPassword(username, 0, null); 

            bool validated;

            // IgnoreCase lowercases both strings with the current culture, so "Secret" matches
            // "SECRET"; otherwise the match must be exact.
            if (IgnoreCase)
                validated = password.ToLower() == sRightPassword.ToLower();
            else
                validated = password == sRightPassword;

            password = string.Empty;
            sRightPassword = string.Empty;

            return validated;
        }		
    }
}
