// Part of the web stand-in (stubs/WebStandIn): the product's sign-in callback pages, where the services'
// sign-in redirects with code and state; they relay both to the plug-in's localhost listener (SignIn.Relay).
namespace WebStandIn.Services
{
    public sealed class ProductSignInCallback : IService
    {
        public void Register(Router router)
        {
            // PLUGINAUTHCBURL's default, and the same path on the stand-in itself for a run that points
            // PLUGINAUTHCBURL at http://127.0.0.1:PORT/bc/auth.
            router.Map("shortlink.example", "GET", "/bc/auth", r => r.StandIn.SignIn.Relay(r));
            router.Map("127.0.0.1", "GET", "/bc/auth", r => r.StandIn.SignIn.Relay(r));
            // The callback page that Kick's sign-in names.
            router.Map("beta.quamelix.com", "GET", "/broadcaster/authorized-socials", r => r.StandIn.SignIn.Relay(r));
        }
    }
}
