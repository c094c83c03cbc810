/*
 * Immutable holder for a user name, password and authentication type; the private setters fix all
 * three at construction.
 */
using BestHTTP;
using System;

namespace BestHTTP.Authentication
{
    public sealed class Credentials
    {
        public AuthenticationTypes Type { get; private set; }
        public string UserName { get; private set; }
        public string Password { get; private set; }

        /// <summary>
        /// The two-argument form sets the type to Unknown.
        /// </summary>
        public Credentials(string userName, string password)
            : this(AuthenticationTypes.Unknown, userName, password)
        { }

        public Credentials(AuthenticationTypes type, string userName, string password)
        {
            this.Type = type;
            this.UserName = userName;
            this.Password = password;
        }
    }
}
