/*
 * Serializable record pairing a server category and URL with the three predefined build
 * configuration sets it serves as default for; it holds no logic.
 */
using System;

[Serializable]
public class ServerData
{
    public enum ServerCategory
    {
        Live,
        Staging,
        Test,
        Development,
        Local,
        Dev_db_nv,
        NVirginia,
        Jaldetec,
        Renvedex,
        Lorledor,
        Gentile,
        Dalmenex,
        Other
    }

    public ServerCategory category;
    public string url;
    public BuildConfigurationPredefinedSet defaultForSet1;
    public BuildConfigurationPredefinedSet defaultForSet2;
    public BuildConfigurationPredefinedSet defaultForSet3;
}
