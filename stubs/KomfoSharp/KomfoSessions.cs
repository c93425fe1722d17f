// Stand-in for KomfoSharp (Komfo client library): session entry points.
using KomfoSharp.Provider;
using KomfoSharp.Sessions.Authenticated;
using KomfoSharp.Sessions.Fluent;
using KomfoSharp.Sessions.NonAuthenticated;

namespace KomfoSharp
{
    public interface IKomfoSessions
    {
        ICreateCalling<NonAuthenticatedSession> NonAuthenticated { get; }

        AuthenticatedSessions Authenticated { get; }
    }

    public class KomfoSessions : IKomfoSessions
    {
        private readonly IKomfoProvider provider;

        public KomfoSessions(IKomfoProvider provider)
        {
            this.provider = provider;
        }

        public ICreateCalling<NonAuthenticatedSession> NonAuthenticated => new Calling<NonAuthenticatedSession>(() => new NonAuthenticatedSession(provider));

        public AuthenticatedSessions Authenticated => new AuthenticatedSessions(provider);
    }
}
