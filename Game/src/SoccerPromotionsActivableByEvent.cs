/*
 * Shows the activable object only while the special-events manager has an active event.
 */
using UnityEngine;
using Mit_PromotionSystem.FoundationData;

public class SoccerPromotionsActivableByEvent : McPromoCustomGfxAbstractBehaviour 
{
	public GameObject activable;
	
	public override void SetupCustomGfx ()
	{
		activable.SetActive(Manager<SpecialEventsManager>.Get().HasActiveEvent());
	}
}
