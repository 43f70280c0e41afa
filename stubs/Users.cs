// Stands in for the Galralin framework.
using Ixtetor.Galralin.Authorization;

namespace Ixtetor.Galralin.Users;

public class CurrentUser
{
    public Guid? Id { get; set; }
}

public static class CurrentUserExtensions
{
    public static Guid GetId(this CurrentUser currentUser) => currentUser.Id ?? throw new GalralinAuthorizationException("Nobody is signed in");
}
