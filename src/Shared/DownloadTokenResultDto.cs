namespace Ixtetor.Galralin.ApiKeyAuthorization.Shared;

public class DownloadTokenResultDto
{
    public string Token { get; set; }
}
