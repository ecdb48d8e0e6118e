/*
 * Dictionary-backed password provider. AddUser adds or replaces a user's password, and GetPassword
 * ignores flags and extra and throws a plain Exception for an unknown user.
 */
using System;
using System.Collections.Generic;

namespace ZalviRo.Web.Protocol.Http
{
    public class CustomProvidePassword : IProvidePassword
    {
        public string GetPassword(string user, int flags, object extra)
        {

            string password;
            if (data.TryGetValue(user, out password))
            {
                return password;
            }
            throw new Exception("user id not found [" + user + "]");

        }

        Dictionary<string, string> data = new Dictionary<string, string>();
        public void AddUser(string user, string pass)
        {
            data[user] = pass;
        }
    }
}
