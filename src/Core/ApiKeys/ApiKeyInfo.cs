/*
 * Declares an empty class, which the tests use as a distributed cache item type.
 */
namespace Ixtetor.Galralin.ApiKeyAuthorization.Core.ApiKeys;

public class ApiKeyInfo;
