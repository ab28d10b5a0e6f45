/*
 * Public data holder for goalkeeper-side shot values such as ball ETA, timings, last shot
 * strength, position and trick indices, and key positions. The static constructor places a default
 * instance in LastRefereeGKData, so that field starts non-null.
 */
using UnityEngine;

namespace Soccer
{
	public class RefereeGoalkeeperData
	{
		public static RefereeGoalkeeperData LastRefereeGKData;

		static RefereeGoalkeeperData()
		{
			RefereeGoalkeeperData.LastRefereeGKData = new RefereeGoalkeeperData();
		}

		public float ballETA;
		public float time;
		public float extraTime;
		public float lastShotStrength;
		public int LastShotPositionIndex;
		public int LastShotTrickIndex;
		public bool autoOrnullPlunge;
		public Vector3 ptStart;
		public Vector3 ptEnd;
		public Vector3 lastShotFinalTarget;
		public Vector3 goalKeeperPosition;
		public Vector3 perfectPlungeTarget;

		public RefereeGoalkeeperData()
		{
			this.ptStart = Vector3.zero;
			this.ptEnd = Vector3.zero;
			this.lastShotFinalTarget = Vector3.zero;
			this.goalKeeperPosition = Vector3.zero;
			this.perfectPlungeTarget = Vector3.zero;
			return;
		}
	}
}
