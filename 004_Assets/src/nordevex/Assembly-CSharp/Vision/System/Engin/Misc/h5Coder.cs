/// <summary>
/// Converts strings to and from URL encoding; for example, a space becomes a plus.
/// </summary>
public class h5Coder : IStringConverter
{
    public string Decode(string encodedString)
    {
        return System.Web.HttpUtility.UrlDecode(encodedString);
    }

    public string Encode(string plainString)
    {
        return System.Web.HttpUtility.UrlEncode(plainString);
    }
}
