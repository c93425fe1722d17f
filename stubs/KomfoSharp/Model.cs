// Stand-in for KomfoSharp (Komfo client library): OAuth token model.
using System;

namespace KomfoSharp.Model
{
    [Serializable]
    public class Token
    {
        public string AccessToken { get; set; }

        public TimeSpan ExpiresIn { get; set; }
    }

    [Flags]
    public enum TokenScopes
    {
        Read = 1,
        Write = 2,
        Offline = 4
    }
}
