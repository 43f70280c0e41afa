// Stands in for the Galralin framework.
namespace Ixtetor.Galralin.Authorization;

public class GalralinAuthorizationException(string message) : Exception(message);
