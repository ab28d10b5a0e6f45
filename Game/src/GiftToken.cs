/*
 * Holds one gift exchange entry (its type, amount, other party, id and date) and checks whether it
 * can be used. GetOtherParty copies the display name and user id into a gifting_exchange_party.
 * IsValid applies a looser rule set to fake tokens and a stricter one to real ones.
 */
using System;
using UnityEngine;
using soccer;

public class GiftToken
{
	public enum GiftType
	{
		GIFT_TYPE_INVALID,
		GIFT_TYPE_REQUEST,
		GIFT_TYPE_GIFT,
		GIFT_TYPE_NUM,
		GIFT_TYPE_SUGGESTION
	}
	public GiftType giftType;

	public string displayName;

	public uint amount;
	public string facebookId;

	public string giftId;

	public DateTime date;

	public bool isFake;

	public string userId;

	public GiftToken()
	{
	}

	public gifting_exchange_party GetOtherParty()
	{
		return new gifting_exchange_party
		{
			display_name = this.displayName,
			user_id = this.userId
		};
	}

	public bool IsValid()
	{
		// fake tokens need only a giftId, an amount > 0 and a display name
		if (!isFake)
		{
			if (giftId == null || String.IsNullOrEmpty(facebookId) || String.IsNullOrEmpty(displayName))
			{
				return false;
			}

			// amount is unsigned, so this rejects only zero, and only for gift tokens; requests
			// and other types pass with any amount.
			if (giftType == GiftType.GIFT_TYPE_GIFT && amount <= 0)
			{
				return false;
			}

			if (giftType == GiftType.GIFT_TYPE_REQUEST && !GiftingManager.Instance.IsFriendEnabledForGift(facebookId))
			{
				return false;
			}
		}
		else
		{
			if (giftId == null || amount <= 0 || String.IsNullOrEmpty(displayName))
			{
				return false;
			}
		}

		return true;
	}
}
