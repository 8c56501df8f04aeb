/*
 * Builds a data URL from a content type and Base64 text, giving data:image/png;base64,<text> for a
 * PNG.
 */
namespace NS.UI.DataAccess.HtmlHelpers;

public static class HtmlImageHelper
{
    public static string GenerateDataUrl(string contentType, string fileBase64)
    {
        var dataUrl = $"data:{contentType};base64,{fileBase64}";
        return dataUrl;
    }
}
