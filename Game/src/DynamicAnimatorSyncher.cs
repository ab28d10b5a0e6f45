/*
 * In each LateUpdate, the Animator on this object is made to follow chosen layers of a master
 * Animator. The slave's enabled flag and speed track the master's. For each mapped layer, the
 * slave replays the master's current state at the same normalized time if that state is listed to
 * mirror; otherwise it falls back to an optional default state. currentAnimHashByLayer records,
 * per slave layer, what was last done, so that unchanged layers are skipped.
 */
using UnityEngine;
using System.Collections.Generic;
using DALTETEC.Core;

[RequireComponent(typeof(Animator))]
public class DynamicAnimatorSyncher : MonoBehaviour {

	[SerializeField]
	public Animator masterAnimator;
	
	[SerializeField]
	public List<LayerToLayer> masterToSlaveLayers;

	private Animator slaveAnimator;
		
	/// <summary>
	/// Keyed by slave layer. First is the master state hash last acted on. Second is true when the
	/// slave was put on its default animation instead of mirroring.
	/// </summary>
	private Dictionary<int, Tuple<int, bool> > currentAnimHashByLayer;
	
	private void Awake() {
		slaveAnimator = gameObject.GetComponent<Animator>();
		currentAnimHashByLayer = new Dictionary<int, Tuple<int, bool> >();
	}
	
	private void LateUpdate() 
	{	
		if(masterAnimator == null)
		{
			return;
		}
		
		if(!masterAnimator.enabled && slaveAnimator.enabled)
		{
			slaveAnimator.enabled = false;
		}else if(masterAnimator.enabled && !slaveAnimator.enabled)
		{
			slaveAnimator .enabled = true;
		}
		
		if(slaveAnimator.enabled)
		{
			for(int i = 0; i < masterToSlaveLayers.Count; i++)
			{
				AnimatorStateInfo masterAnimatorStateInfo = masterAnimator.GetCurrentAnimatorStateInfo(masterToSlaveLayers[i].masterLayer);
				AnimatorStateInfo slaveAnimatorStateInfo = slaveAnimator.GetCurrentAnimatorStateInfo(masterToSlaveLayers[i].slaveLayer);
				
				// When the master state is unchanged, a mirrored layer resyncs only if the
				// normalized times differ, and a layer on its default does nothing.
				if(currentAnimHashByLayer.ContainsKey(masterToSlaveLayers[i].slaveLayer) && currentAnimHashByLayer[masterToSlaveLayers[i].slaveLayer].First == masterAnimatorStateInfo.shortNameHash)
				{
					if(!currentAnimHashByLayer[masterToSlaveLayers[i].slaveLayer].Second)
					{
						if(masterAnimatorStateInfo.normalizedTime != slaveAnimatorStateInfo.normalizedTime)
						{
							slaveAnimator.Play(masterAnimatorStateInfo.shortNameHash, masterToSlaveLayers[i].slaveLayer, masterAnimatorStateInfo.normalizedTime);
			                // Update(0) evaluates the new state at once with zero time delta, so
			                // the pose matches the master in this same frame.
			                slaveAnimator.Update(0);
							currentAnimHashByLayer[masterToSlaveLayers[i].slaveLayer] = new Tuple<int, bool>(masterAnimatorStateInfo.shortNameHash, false);
						}
					}
				}else if(masterToSlaveLayers[i].animationsToMirror.Contains(masterAnimatorStateInfo.shortNameHash))
				{
					slaveAnimator.Play(masterAnimatorStateInfo.shortNameHash, masterToSlaveLayers[i].slaveLayer, masterAnimatorStateInfo.normalizedTime);
	                slaveAnimator.Update(0);
	                currentAnimHashByLayer[masterToSlaveLayers[i].slaveLayer] = new Tuple<int, bool>(masterAnimatorStateInfo.shortNameHash, false);

				}else if(masterToSlaveLayers[i].slaveDefaultAnimationSpecified)
				{
					// The default plays from its start only once. After that, Second is true,
					// which stops repeats until the master enters a mirrored state.
					if(!currentAnimHashByLayer.ContainsKey(masterToSlaveLayers[i].slaveLayer) || !currentAnimHashByLayer[masterToSlaveLayers[i].slaveLayer].Second)
					{						
						slaveAnimator.Play(masterToSlaveLayers[i].slaveDefaultAnimation,masterToSlaveLayers[i].slaveLayer, 0); 
		                slaveAnimator.Update(0);
		                currentAnimHashByLayer[masterToSlaveLayers[i].slaveLayer] = new Tuple<int, bool>(masterAnimatorStateInfo.shortNameHash, true);
					}
				}
			}
			
			slaveAnimator.speed =  masterAnimator.speed;
		}
	}
		
	public override string ToString()
	{
		if(masterToSlaveLayers == null)
		{
			return "Not initialized";
		}
		
		string details = "Mirrored Layers: ";
		
		for(int i = 0; i < masterToSlaveLayers.Count; i++)
		{
			if(i > 0)
			{
				details += ", ";
			}
			
			details += masterToSlaveLayers[i].masterLayer + " -> " + masterToSlaveLayers[i].slaveLayer + " (" + masterToSlaveLayers[i].animationsToMirror.Count + " clips)";
		}
		
		return details;
	}
	
	[System.Serializable]
	public class LayerToLayer
	{
		public int masterLayer;
		public int slaveLayer;
		public bool slaveDefaultAnimationSpecified;
		public int slaveDefaultAnimation;
		public List<int> animationsToMirror;
	}
}
