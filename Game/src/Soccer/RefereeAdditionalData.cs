/*
 * Public data holder for shot parameters such as screen metrics, distance, position index, game
 * type, ball id and level, and several key positions. The constructor zeroes every vector field.
 * The static LastRefereeAdditionalData slot starts null.
 */
using Soccer;
using Soccer.Player;
using UnityEngine;

namespace Soccer
{
	public class RefereeAdditionalData
	{
		public static RefereeAdditionalData LastRefereeAdditionalData;
		public float screenInches;
		public float adjustYval;
		public float screenToUnits;
		public PlayerShots.Distance distance;
		public int positionIndex;
		public GameplayManager.GameType gameType;
		public int ballId;
		public int ballLevel;
		public Vector2 screenSize;
		public Vector3 lastDestination;
		public Vector3 shootStartPos;
		public Vector3 ballStartPosition;
		public Vector3 autoAimOffset;

		public RefereeAdditionalData()
		{
			this.screenSize = Vector2.zero;
			this.lastDestination = Vector3.zero;
			this.shootStartPos = Vector3.zero;
			this.ballStartPosition = Vector3.zero;
			this.autoAimOffset = Vector3.zero;
			return;
		}
	}
}
