/// <summary>
/// Enumerates four stage package kinds; Local comes first, so it is the default value.
/// </summary>
public enum StagePackage
{
    Local,
    NoDownload,
    ExternalAutoDownloadWifi,
    ExternalAutoDownloadAlways
}
