/*
 * Message object for a goalkeeper action, holding start and end 2D positions, duration, length,
 * world start and end points, gloves skill, ball ETA, timing, opponent power and last-shot data.
 * The constructor zeroes every vector field, and the numeric fields keep their zero defaults.
 */
using UnityEngine;

namespace Soccer
{
	public class RefereeMessageGoalkeeper
	{
		public Vector2 startPostion;
		public Vector2 endPosition;
		public float duration;
		public float length;
		public Vector3 ptStart;
		public Vector3 ptEnd;
		public int glovesSkill;
		public float ballETA;
		public float time;
		public float extraTime;
		public int opponentPowerSkill;
		public float lastShotStrength;
		public Vector3 lastShotFinalTarget;
		public int LastShotPositionIndex;
		public int LastShotTrickIndex;
		public Vector3 goalKeeperPosition;
		public Vector3 perfectPlungeTarget;

		public RefereeMessageGoalkeeper()
		{
			this.startPostion = Vector2.zero;
			this.endPosition = Vector2.zero;
			this.ptStart = Vector3.zero;
			this.ptEnd = Vector3.zero;
			this.lastShotFinalTarget = Vector3.zero;
			this.goalKeeperPosition = Vector3.zero;
			this.perfectPlungeTarget = Vector3.zero;
			return;
		}
	}
}
