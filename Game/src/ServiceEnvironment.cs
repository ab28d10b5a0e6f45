/// <summary>
/// Three service environments: live, staging and development.
/// </summary>
public enum ServiceEnvironment
{
    Live,
    Staging,
    Development
}
