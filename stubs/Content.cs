// Stands in for the Galralin framework.
namespace Ixtetor.Galralin.Content;

public interface IRemoteStreamContent
{
    string FileName { get; }
    Stream GetStream();
}

public class RemoteStreamContent(Stream stream, string fileName, string contentType) : IRemoteStreamContent
{
    public string FileName => fileName;
    public Stream GetStream() => stream;
}
