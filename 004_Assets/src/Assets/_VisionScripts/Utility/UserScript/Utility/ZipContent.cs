/*
 * Wraps a DotNetZip entry so callers can read its name, text, bytes or stream. Every read extracts
 * the entry afresh into a new in-memory stream. ZipStream only pairs a name with a stream.
 */
using System.IO;
using System.Text;
using Ionic.Zip;

internal class ZipContent
{
    ZipEntry entry;
    public string Name
    {
        get
        {
            // The entry's file name is URL-decoded, so "%20" becomes a space.
            return System.Web.HttpUtility.UrlDecode(entry?.FileName);
        }
    }

    public string GetText()
    {
        return Encoding.UTF8.GetString(GetData());
    }
    MemoryStream GetMemoryStream()
    {
        var stream = new MemoryStream();
        entry.Extract(stream);
        // Rewinds after extraction so readers start at the first byte rather than at the end.
        stream.Position = 0;
        return stream;
    }
    public Stream GetStream()
    {
        return GetMemoryStream();
    }
    public byte[] GetData()
    {
        return GetMemoryStream().ToArray();
    }

    public ZipContent(ZipEntry entry)
    {
        this.entry = entry;
    }
}

[System.Obsolete]
internal class ZipStream
{
    public string Name { get; set; }
    public Stream stream { get; set; }
    internal ZipStream(string name, Stream stream)
    {
        this.Name = name;
        this.stream = stream;
    }
}
