/*
 * Message object that carries the input and setup of one shot: start and end 2D positions,
 * duration, length, speed, lateral input, screen metrics, distance, game type, ball identity,
 * three Planes and several key positions. The constructor zeroes the vector fields and starts
 * ballAccuracy, ballPower and ballCurve at 1, so a message that is never filled in still carries
 * those stat values. The Plane fields keep their default values.
 */
using Soccer;
using Soccer.Player;
using UnityEngine;

namespace Soccer
{
	public class RefereeMessage
	{
		public int animationId;
		public Vector2 startPostion;
		public Vector2 endPosition;
		public float duration;
		public float length;
		public float speed;
		public float lateralInput;
		public float screenInches;
		public float adjustYval;
		public float screenToUnits;
		public PlayerShots.Distance distance;
		public int positionIndex;
		public GameplayManager.GameType gameType;
		public int ballId;
		public int ballLevel;
		public Plane fieldPlane;
		public Plane ballPlane;
		public Plane goalPlane;
		public Vector2 screenSize;
		public Vector3 lastDestination;
		public Vector3 shootStartPos;
		public Vector3 ballStartPosition;
		public Vector3 autoAimOffset;
		public int ballAccuracy;
		public int ballPower;
		public int ballCurve;

		public RefereeMessage()
		{
			this.startPostion = Vector2.zero;
			this.endPosition = Vector2.zero;
			this.screenSize = Vector2.zero;
			this.lastDestination = Vector3.zero;
			this.shootStartPos = Vector3.zero;
			this.ballStartPosition = Vector3.zero;
			this.autoAimOffset = Vector3.zero;
			this.ballAccuracy = 1;
			this.ballPower = 1;
			this.ballCurve = 1;
			return;
		}
	}
}
