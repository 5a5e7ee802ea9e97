/*
 * Holds the preset extension arrays. FilterHelper wraps each one in a new FileExtension collection
 * per call, while the arrays themselves stay shared.
 */
namespace FusionGlobal.Filter;

/// <summary>
/// File extensions of each media kind, without the dot.
/// </summary>
public static class FilterList
{
    /// <summary>
    /// Audio and video share one list, which backs the Media filter type.
    /// </summary>
    public static readonly string[] AUDIOS_VIDEOS =
    {
        "mp3", "wav", "wma", "flac", "aac", "ogg", "m4a", "aiff",
        "mp4", "m4v", "avi", "mkv", "mov", "wmv", "mpg", "mpeg", "flv", "webm", "3gp"
    };

    public static readonly string[] IMAGES =
    {
        "jpg", "jpeg", "png", "gif", "bmp", "tif", "tiff", "webp", "heic", "svg", "ico",
        "raw", "cr2", "nef", "arw", "dng", "psd"
    };

    public static readonly string[] DOCUMENTS =
    {
        "pdf", "doc", "docx", "xls", "xlsx", "ppt", "pptx", "odt", "ods", "odp", "rtf", "txt", "csv"
    };
}
