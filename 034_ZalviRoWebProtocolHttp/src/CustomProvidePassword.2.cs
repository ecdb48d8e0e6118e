/*
 * Keeps an in-memory map from usernames to passwords for IProvidePassword callers; flags and extra
 * are ignored.
 */
using System;
using System.Collections.Generic;

namespace ZalviRo.Web.Protocol.Http
{
    public class CustomProvidePassword : IProvidePassword
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        public string GetPassword(string user, int flags, object extra)
        {
            string ret;
            if (data.TryGetValue(user, out ret)) { return ret; }
            // Lookup is case-sensitive, and an unknown user throws a plain Exception naming that
            // user.
            throw new Exception("user id not found [" + user + "]");
        }

        public void AddUser(string user, string pass)
        {
            data[user] = pass;
        }
    }
}
