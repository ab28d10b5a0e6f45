/*
 * Dive tester for a goalkeeper. A click is turned into a point by casting the mouse ray onto the
 * plane z = initialPos.z, and a point inside the goal mouth resets the keeper and starts a plunge
 * toward it. startPlunge maps the point to a grid cell, initializes every GoalkeeperAnimation with
 * the animator, and picks a random clip from the first non-empty candidate list. It passes that
 * clip to Play, which starts it along with the Move coroutine that slides the transform in an
 * impact phase and then a recovery phase. Update cuts clips back to Idle, pins the keeper to
 * initialPos while Idle, and toggles slow motion on R.
 */
using UnityEngine;
using System;
using Soccer.Goalkeeper;

public class AnimDef : MonoBehaviour {

	public GoalkeeperAnimation[] animsData;

    [HideInInspector]
	public bool started;

    [HideInInspector]
    public int prevAnimation;

    [HideInInspector]
    public int prevAnimTime;

	[HideInInspector]
	public Rect windowRect;

	
	public int windowHeight = 350;
	public int windowWidth  = 250;

	[HideInInspector]
	public float hitTime;
	public Vector3 initialPos;

	public Vector2 goalSize;
	public float goalOffsetY;
	public float goalOffsetZ;

	public Camera cameras;
	public Animator animator;

	public Vector3[,] squares;
	public Transform gridTrans;

	void Start() {
		started = true;
		prevAnimation = 0;
		// A zero vector counts as unset, so the scene position is captured instead; a keeper
		// placed exactly at the origin is treated the same way.
		if(initialPos == Vector3.zero) {
			initialPos = transform.position;
		}
		transform.position = initialPos;
		animator = GetComponent<Animator>();
		animator.Play("Idle");
	}

	void Update () {
		AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo (0);
		// Any state is cut back to Idle once it reaches 90% of its normalized time, before it ends
		// on its own.
		if (state.normalizedTime >= 0.9f) {
			animator.Play("Idle");
		}

		if (state.IsName ("Idle")) {
			transform.position = initialPos;
		}

		if(Input.GetMouseButtonDown(0)) {

			Ray ray = cameras.ScreenPointToRay(Input.mousePosition);
			Plane p = new Plane(Vector3.forward, new Vector3(0, 0, initialPos.z));
			float distance = 0;

			if(p.Raycast(ray, out distance)) {

				Vector3 pos = ray.GetPoint(distance);
				// Accepts only hits strictly inside x in (-3.66, 3.66) and y in (0, 2.44) world
				// units, a 7.32 by 2.44 area centred on x = 0 and starting at y = 0.
				if(pos.x < 0 + 3.66f && pos.x > 0 -3.66f && pos.y > 0 && pos.y < 0 + 2.44f) {

					transform.position = initialPos;
					startPlunge(pos, hitTime);
				}
			}
		}

		if (Input.GetKeyDown (KeyCode.R)) {
			// Any multiplier below 1 counts as slowed, so R restores 1; otherwise it drops to
			// 0.05, one twentieth of normal speed.
			if(TimeManager.Instance.MasterSource.TimeMultiplier < 1.0f) {
				TimeManager.Instance.MasterSource.TimeMultiplier = 1.0f;
			} else {
				TimeManager.Instance.MasterSource.TimeMultiplier = 0.05f;
			}
		}
	}

    /// <summary>
    /// One candidate clip with the local displacement, animator speed and mirroring flag that Play
    /// takes.
    /// </summary>
    struct AnimData
    {
        public GoalkeeperAnimation anim;
        public Vector2 deltaMovement;
        public float speed;
        public bool mirrored;
    }
	
	void startPlunge(Vector3 position, float hitTime) {
        AnimData[] snaggedShot = new AnimData[16];
        int snaggedShotLength = 0;
        AnimData[] leftLow = new AnimData[16];
        int leftLowLength = 0;
        AnimData[] rightLow = new AnimData[16];
        int rightLowLength = 0;

        GKCellColumn columnPosition;
        GKCellRow rowPosition;
        Vector2 polarCoordinates;
        bool goalpost;
        GoalkeeperUtils.WorldToGrid(transform, position, true, out columnPosition, out rowPosition, out polarCoordinates, out goalpost);

        float impactTime = hitTime;

		snaggedShotLength = 0;
        leftLowLength = 0;
        rightLowLength = 0;

		foreach(var anim in animsData) {
			anim.Initialize(animator);
		}

        // Fixed priority: snagged-shot candidates first, then left-low, then right-low; the int
        // overload of Random.Range excludes its upper bound, so the index stays below the list's
        // length.
        if(snaggedShotLength > 0) {
            var anim = snaggedShot[UnityEngine.Random.Range(0, snaggedShotLength)];
            Play(anim.anim, animator, impactTime, anim.deltaMovement, anim.speed, anim.mirrored);
        }
        else if(leftLowLength > 0) {
            var anim = leftLow[UnityEngine.Random.Range(0, leftLowLength)];
            Play(anim.anim, animator, impactTime, anim.deltaMovement, anim.speed, anim.mirrored);
        }
        else if(rightLowLength > 0) {
            var anim = rightLow[UnityEngine.Random.Range(0, rightLowLength)];
            Play(anim.anim, animator, impactTime, anim.deltaMovement, anim.speed, anim.mirrored);
        }

	}

	public void Play(GoalkeeperAnimation anim, Animator animator, float impactTime, Vector2 deltaMovement, float speed, bool mirrored) {
		animator.speed = speed;
		animator.Play(mirrored ? anim.nameHashMirrored : anim.nameHash, 0, 0);
		// Update(0) applies the Play at once, so the new clip is current before the coroutine's
		// first frame.
		animator.Update(0);
		StartCoroutine(Move(animator, impactTime, anim.duration, deltaMovement, speed));
	}


    System.Collections.IEnumerator Move(Animator animator, float impactTime, float duration, Vector2 deltaMovement, float speed) {
        // Recovery lasts the shorter of 0.1666 s and the clip time left after impact, e.g.
        // duration 1, impactTime 0.5, speed 1 gives min(0.1666, 0.5) = 0.1666; a zero or negative
        // result skips the recovery loop.
        var startDeceleratingTime = Mathf.Min(0.1666f, duration - impactTime * speed);
		var deceleratingTime = startDeceleratingTime;
		var animSpeed = speed;
		var transform = animator.transform;
		
		// Impact phase, diving towards target
        Vector3 movement = deltaMovement / impactTime;
		movement = transform.TransformVector(movement);
		float tt = impactTime;
		while(tt > 0) {
			yield return null;
			float dt = TimeManager.deltaTime;
			transform.position += movement * dt;
			tt -= dt;
		}

		// Recover phase, raise back small delta
        movement = new Vector2(0, -deltaMovement.y) / deceleratingTime;
		movement = transform.TransformVector(movement);
		while(deceleratingTime > 0) {
			yield return null;
			// Speed eases from animSpeed at the start of recovery toward 1 as the remaining
			// fraction falls from 1 to 0, while only the vertical part of the dive is moved back.
			animator.speed = Mathf.Lerp(1.0f, animSpeed, deceleratingTime / startDeceleratingTime);
			float dt = TimeManager.deltaTime;
			transform.position += movement * dt;
			deceleratingTime -= dt;
		}
	}
}
