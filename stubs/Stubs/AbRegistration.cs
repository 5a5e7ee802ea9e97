// Stand-in for the AbRegistration library, the maker's licence registration service. It is not
// rebuilt: nothing is ever registered and no key is accepted, so there is no registered user.
namespace AbRegistration
{
    public static class AbRegistrationFacade
    {
        /// <summary>
        /// The registered user's email: always null, as no user is registered.
        /// </summary>
        public static string GetUserEmail() => null;
    }
}
