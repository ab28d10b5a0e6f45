/*
 * Sets a _LoopTime float on registered materials every frame, wrapping real time since startup so
 * shaders get a repeating value. RegisterMaterial adds a material once with its speed and wrap
 * point, and UnRegisterMaterial removes it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShaderLoopTimeManager : MonoBehaviour 
{
    [SerializeField]
    private List<ShaderLoopTime> shaderLoopers;

    public static ShaderLoopTimeManager Instance;

    private void Awake()
    {
        // Only the first instance to wake becomes Instance; later instances still update their own
        // lists.
        if(Instance == null) Instance = this;
    }

    private void Update()
    {
        for(int i = 0 ; i < shaderLoopers.Count ; ++i)
        {
            var looper = shaderLoopers[i];
            // Real time is unaffected by time scale. For example, 10.5 s with multiplier 2 and
            // maxValue 5 gives 21 % 5 = 1.
            looper.matInstance.SetFloat("_LoopTime", ((Time.realtimeSinceStartup * looper.multiplier) % looper.maxValue));
        }
    }

    private bool AlreadyRegistered(Material mat)
    {
        for(int i = 0 ; i < shaderLoopers.Count ; ++i)
        {
            if(mat == shaderLoopers[i].matInstance) return true;
        }

        return false;
    }

    public void RegisterMaterial(Material mat, float multiplier, float maxValue)
    {
        // A material already in the list keeps its old multiplier and maxValue.
        if(AlreadyRegistered(mat)) return;
        var reg = new ShaderLoopTime();
        reg.maxValue = maxValue;
        reg.multiplier = multiplier;
        reg.matInstance = mat;
        shaderLoopers.Add(reg);
    }

    public void UnRegisterMaterial(Material mat)
    {
        for(int i = 0 ; i < shaderLoopers.Count ; ++i)
        {
            if(mat == shaderLoopers[i].matInstance)
            {
                shaderLoopers.RemoveAt(i);
                break;
            }
        }
    }

    [System.Serializable] 
    public struct ShaderLoopTime
    {
        public Material matInstance;
        public float multiplier;
        public float maxValue;
    }
}
