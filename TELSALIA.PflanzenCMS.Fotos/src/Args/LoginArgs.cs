/*
 * Carries login options: a callback for after login, a flag for needing an endpoint, and a minimum
 * version string, settable through the constructor or properties.
 */
using System;

namespace TELSALIA.PflanzenCMS.Fotos.Args
{
    public class LoginArgs
    {
        public LoginArgs() { }

        public LoginArgs(Action loggedIn)
        {
            this.LoggedIn = loggedIn;
        }

        public Action LoggedIn { get; set; }
        public bool NeedEndpoint { get; set; }
        public string MinimumVersion { get; set; }
    }
}
