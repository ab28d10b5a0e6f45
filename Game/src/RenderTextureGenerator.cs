/*
 * Creates square RenderTextures whose size, format and sampling come from named groups set in the
 * inspector. Initialize builds a lookup from group name to an array of settings indexed by
 * performance level, and picks the level from system memory. Both GenerateRenderTexture overloads
 * call Initialize lazily. The group overload picks the settings for the current level and fills in
 * default size limits, then GetTextureForGroup applies the size rule and the first supported
 * format. A name with no group falls back to a plain ARGB32 texture of the requested size.
 */
using System.Collections.Generic;
using UnityEngine;

public class RenderTextureGenerator : Manager<RenderTextureGenerator>
{
    [SerializeField]
    public List<RTPerfGroup> RTPerfGroups;

    private bool initialized;
    private Dictionary<string, RTGroup[]> allRTGroups;
    private int perfLevel;

    public void Initialize()
    {
        // Repeat calls return here, so a level set with SetPerfLevel after the first call is kept,
        // while one set before it is replaced by the memory check.
        if(initialized) return;

        perfLevel = 0;

        allRTGroups = new Dictionary<string, RTGroup[]>();

        for(int i = 0;i < RTPerfGroups.Count; i++)
        {
            // Entries with no name, no groups, or a name already seen are skipped, so the first
            // entry for a name wins.
            if(RTPerfGroups[i].groupName != null && 
               RTPerfGroups[i].groups != null && 
               RTPerfGroups[i].groups.Length > 0 &&
               !allRTGroups.ContainsKey(RTPerfGroups[i].groupName))
            {
                allRTGroups.Add(RTPerfGroups[i].groupName, RTPerfGroups[i].groups);
            }    
        }

        // SystemInfo.systemMemorySize is in megabytes; below 1000 the level-1 settings are used.
        if(SystemInfo.systemMemorySize < 1000)
        {
            SetPerfLevel(1);
        }
        else
        {
            SetPerfLevel(0);
        }

        initialized = true;
    }

    public void SetPerfLevel(int perfLevel)
    {
        this.perfLevel = perfLevel;
    }

    public RenderTexture GenerateRenderTexture(int desiredSize)
    {
        if(!initialized)
        {
            Initialize();
        }

        RenderTexture tex = new RenderTexture(desiredSize, desiredSize, 0, RenderTextureFormat.ARGB32);

        return tex;
    }

    public RenderTexture GenerateRenderTexture(int desiredSize, string rtGroup, int minSize = -1, int maxSize = -1)
    {
        if(!initialized)
        {
            Initialize();
        }

        if(allRTGroups.ContainsKey(rtGroup))
        {
            // Clamping lets a group with fewer entries than the level reuse its last entry; for
            // example, level 1 with a single entry picks index 0.
            int correctPerfLevel =  Mathf.Min(perfLevel, allRTGroups[rtGroup].Length -1);
            RTGroup group = allRTGroups[rtGroup][correctPerfLevel];

            // A negative limit means the group's default is used; a caller passes 0 or more to
            // override it.
            if( minSize < 0 )
            {
                minSize = group.defaultMinSize;
            }

            if(maxSize < 0)
            {
                maxSize = group.defaultMaxSize;
            }

            return GetTextureForGroup(group, desiredSize, minSize, maxSize);
        }
        else
        {
            return GenerateRenderTexture(desiredSize);
        }
    }

    private RenderTexture GetTextureForGroup(RTGroup rtGroup, int size, int minSize, int maxSize)
    {
        int desiredSize = 0;
        // Only FullSizeOrMax reads maxSize, and only the OrMin cases read minSize. Size 512 with
        // HalfHalfSizeOrMin and minSize 256 gives max(128, 256) = 256, while HalfHalfSize gives
        // 128. Integer division rounds down, so a size of 3 halves to 1.
        switch (rtGroup.sizeModifier)
        {
        case SizeModifier.FullSizeOrMax:
            desiredSize = Mathf.Min(size, maxSize);
            break;
        case SizeModifier.HalfSize:
            desiredSize = size / 2;
            break;
        case SizeModifier.HalfSizeOrMin:
            desiredSize = Mathf.Max(size / 2, minSize);
            break;
        case SizeModifier.HalfHalfSize:
            desiredSize = size / 4;
            break;
        case SizeModifier.HalfHalfSizeOrMin:
            desiredSize = Mathf.Max(size / 4, minSize);
            break;
        default:
            desiredSize = size;
            break;
        }

        RenderTextureFormat format;

        // Formats are tried in the order 1, 2, 3, and the platform default is used if none of them
        // is supported.
        if (SystemInfo.SupportsRenderTextureFormat(rtGroup.renderTextureFormat1))
        {
            format = rtGroup.renderTextureFormat1;
        }
        else if (SystemInfo.SupportsRenderTextureFormat(rtGroup.renderTextureFormat2))
        {
            format = rtGroup.renderTextureFormat2;
        }
        else if (SystemInfo.SupportsRenderTextureFormat(rtGroup.renderTextureFormat3))
        {
            format = rtGroup.renderTextureFormat3;
        }
        else
        {
            format = RenderTextureFormat.Default;
        }

        RenderTexture newTexture = new RenderTexture(desiredSize, 
                                                     desiredSize, 0,
                                                     format);

        // No depth buffer is used, and mipmaps are allocated and regenerated automatically only
        // when useMipMaps is set.
        newTexture.depth = 0;
        newTexture.useMipMap = rtGroup.useMipMaps;
        newTexture.autoGenerateMips = rtGroup.useMipMaps;
        newTexture.wrapMode = rtGroup.wrapMode;
        newTexture.filterMode = rtGroup.filterMode;
        newTexture.anisoLevel = rtGroup.anisoLevel;
        newTexture.antiAliasing = rtGroup.antiAliasing;

        return newTexture;
    }

    /// <summary>
    /// FullSize reaches the default case in GetTextureForGroup and keeps the requested size.
    /// </summary>
    public enum SizeModifier
    {
        FullSize,
        FullSizeOrMax,
        HalfSize,
        HalfSizeOrMin,
        HalfHalfSize,
        HalfHalfSizeOrMin
    }

    [System.Serializable]
    public class RTGroup
    {
        public SizeModifier sizeModifier;

        public int defaultMaxSize;

        public int defaultMinSize;

        public bool useMipMaps;

        //http://docs.unity3d.com/ScriptReference/TextureWrapMode.html
        public TextureWrapMode wrapMode;

        //http://docs.unity3d.com/ScriptReference/FilterMode.html
        public FilterMode filterMode;

        public int anisoLevel;

        public int antiAliasing;

        //http://docs.unity3d.com/ScriptReference/RenderTextureFormat.html
        public RenderTextureFormat renderTextureFormat1 = RenderTextureFormat.Default;

        //http://docs.unity3d.com/ScriptReference/RenderTextureFormat.html
        public RenderTextureFormat renderTextureFormat2 = RenderTextureFormat.Default;

        //http://docs.unity3d.com/ScriptReference/RenderTextureFormat.html
        public RenderTextureFormat renderTextureFormat3 = RenderTextureFormat.Default;
    }

    /// <summary>
    /// Serialized entry that pairs a group name with its settings array, indexed by performance
    /// level.
    /// </summary>
    [System.Serializable] 
    public class RTPerfGroup
    {
        public string groupName;
        [SerializeField]
        public RTGroup[] groups;
    }
}
