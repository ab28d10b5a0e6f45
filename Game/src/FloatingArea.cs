using UnityEngine;
using Utils;
using UnityEngine.UI;
using System;


/// <summary>
/// Component to be used to make the target element floating in a specific area
/// This is used for example by the UI pressets panel, that can be dragged around and should stay inside the screen, considering notches and alike.
/// The element can be made to be throwned away or to stick to whichever side it is closer, when it's being dragged.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class FloatingArea : MonoBehaviour {
	public Camera uiCamera;
	/// <summary>
	/// Whever the element should have squared size (this is used as the desired side length).
	/// </summary>
	public bool squareSize = true;
	public Vector2 desiredSize;
	/// <summary>
	/// The size in screen percentage for the desired square size of the element.
	/// </summary>
	public float desiredSquareSize;

	/// <summary>
	/// The start anchor, using main positions on the screen.
	/// </summary>
	public StartAnchor startPositionAnchor;
	/// <summary>
	/// The custom position of the element (can also be a percentage of the parent area).
	/// </summary>
	public Vector2 customStartPosition;
	/// <summary>
	/// Whether the custom start position is in pixels (false) or a percentage of the parent area (true).
	/// </summary>
	public bool percentageCustomStartPosition;

	/// <summary>
	/// Whether the element should stick to a side when it's not dragging anymore.
	/// </summary>
	public bool stickToSide;
	/// <summary>
	/// The stick animation duration in seconds.
	/// </summary>
	public float stickAnimationDuration = 0.3f;
	/// <summary>
	/// Whether the stick animation should have a easing or not
	/// </summary>
	public bool stickEasing = true;
	/// <summary>
	/// Whether the element should stick to a preset position.
	/// </summary>
	public bool stickToPosition;
	/// <summary>
	/// The sticking position destination.
	/// </summary>
	public Vector2 stickToPositionDestination;
	/// <summary>
	/// Whether the destination position is in pixels (false) or a percentage of the parent area (true).
	/// </summary>
	public bool percentageStickToPositionDestination;
	/// <summary>
	/// Whether the element should consider the drag to be over when it has moved with the pointer over a threshold.
	/// </summary>
	public bool changeToStickToSideWhenMovedOverThreshold;
	/// <summary>
	/// The drag threshold to be used when necessary.
	/// </summary>
	public float moveThreshold = 0.15f;
	/// <summary>
	/// Whether the drag threshold should be in pixels (false) or a percentage of the parent area (true).
	/// </summary>
	public bool percentageThreshold = true;

	/// <summary>
	/// Whether the side stickness offset should be in pixels (false) or a percentage of the size of the element (true).
	/// </summary>
	public bool percentageSideOffset;
	/// <summary>
	/// The side offset, in pixels or percentage (depending on percentageSideOffset) to be used when stiking 
	/// </summary>
	public float sideOffset;

	/// <summary>
	/// Whether the element can be thrown away and disabled before it can return to the parent area.
	/// </summary>
	public bool enableThrowAway;
	/// <summary>
	/// Whether throwing away should disable the game object completly.
	/// </summary>
	public bool disableGameObjectAfterThrowAway;
	public float throwAwaySpeed = 5;

	private RectTransform myTransform;
	private RectTransform parentTransform;
	private Canvas myCanvas;

	private bool initialized;
	private bool ignoreTouch;
	//0 for just pointer down, 1 for first dra frame, 2 for further drag
	private int pointerDownFrames;
	private bool isDragging;
	private Vector3 dragStartMousePosition;
	private Vector2 dragStartTransformPosition;
	private bool isAtRest;
	private float lastDragEndedAt;
	private Vector2 stickOrigin;
	private Vector2 stickDestination;
	private float realSideOffset;
	private bool isThrowingAway;
	private Vector2 throwAwayMovement;
	private Vector2 throwAwayOrigin;
	private Vector2 throwAwayPosition;
	private CircularBuffer<float> timeBuffer;
	private CircularBuffer<Vector2> movementBuffer;

	void Start() {
		if (!initialized) {
			Initialize();
		}
	}
	
	void Update () {
		// A throw ignores all input until the panel has fully left the parent rect on any side.
		// The bounds account for the bottom-left pivot set in ConfigureSize.
		if (isThrowingAway) {
			myTransform.anchoredPosition += throwAwayMovement * TimeManager.deltaTime;
			if (myTransform.anchoredPosition.x < 0 -myTransform.rect.width || myTransform.anchoredPosition.x > parentTransform.rect.width
				|| myTransform.anchoredPosition.y < 0 - myTransform.rect.height || myTransform.anchoredPosition.y > parentTransform.rect.height) {
				isThrowingAway = false;
				isAtRest = true;
				if (disableGameObjectAfterThrowAway) {
					gameObject.SetActive(false);
				}
			}
			return;
		}

		Vector2 pointerDownPosition;
		// Hit test in the element's local space, with the bottom-left pivot that ConfigureSize
		// sets, so the rect spans 0..width and 0..height.
		if (Input.GetMouseButtonDown(0) && !ignoreTouch && RectTransformUtility.ScreenPointToLocalPointInRectangle(myTransform, (Vector2)Input.mousePosition, uiCamera, out pointerDownPosition)
			&& pointerDownPosition.x >= 0 && pointerDownPosition.x < myTransform.rect.width
			&& pointerDownPosition.y >= 0 && pointerDownPosition.y < myTransform.rect.height) {
			OnPointerDown();
		}
		if (isDragging && Input.GetMouseButtonUp(0)) {
			OnPointerUp();
		}
		// An IgnoreTouch request lasts for only one frame's press check.
		ignoreTouch = false;

		if (isThrowingAway) {
			return;
		}

		if (isDragging) {
			pointerDownFrames++;
			// Mouse delta is in screen pixels, and dividing by the canvas scale factor turns it
			// into anchoredPosition units.
			Vector2 deltaPosition = (Vector2)(Input.mousePosition - dragStartMousePosition) / myCanvas.scaleFactor;
			Vector2 oldPosition = myTransform.anchoredPosition;
			myTransform.anchoredPosition = GetValidPosition(dragStartTransformPosition + deltaPosition);
			Vector2 deltaMove = myTransform.anchoredPosition - oldPosition;
			// Frames with zero deltaTime are skipped so the throw speed never divides by a zero
			// time sum. Movement is stored as a fraction of the parent's larger side, so
			// throwAwaySpeed does not depend on resolution.
			if (TimeManager.deltaTime > 0) {
				movementBuffer.PushFront(deltaMove / Mathf.Max(parentTransform.rect.width, parentTransform.rect.height));
				timeBuffer.PushFront(TimeManager.deltaTime);
			}
		} else if (!isAtRest) {
			if (stickToSide || stickToPosition) {
				if (stickAnimationDuration <= 0) {
					myTransform.anchoredPosition = stickDestination;
					isAtRest = true;
				} else {
					// t is measured from lastDragEndedAt, so Stick() must set that time before
					// ComputeStick.
					float t = (TimeManager.time - lastDragEndedAt)/ stickAnimationDuration;
					if (t >= 1) {
						myTransform.anchoredPosition = stickDestination;
						isAtRest = true;
					} else if (stickEasing) {
						// EaseOutBack can overshoot the destination briefly before it settles.
						myTransform.anchoredPosition = new Vector2(DALTETEC.Math.DALTETECEasing.EaseOutBack(t, stickOrigin.x, stickDestination.x - stickOrigin.x, 1),
							DALTETEC.Math.DALTETECEasing.EaseOutBack(t, stickOrigin.y, stickDestination.y - stickOrigin.y, 1));
					} else {
						myTransform.anchoredPosition = Vector2.Lerp(stickOrigin, stickDestination, t);
					}
				}
				
			} else {
				isAtRest = true;
			}
		}

	}

	private void Initialize() {
		if (uiCamera == null) {
			uiCamera = UIRoot.Instance.UICamera;
		}

		myTransform = GetComponent<RectTransform>();
		parentTransform = myTransform.parent as RectTransform;
		myCanvas = myTransform.GetCanvas();
		movementBuffer = new CircularBuffer<Vector2>(4);
		timeBuffer = new CircularBuffer<float>(4);

		ConfigureSize();

		initialized = true;
		ignoreTouch = false;
		pointerDownFrames = -1;
		isDragging = false;
		isAtRest = true;
	}

	private void ConfigureSize() {
		Vector2 realSize;
		if (squareSize) {
			realSize = new Vector2(desiredSquareSize, desiredSquareSize);
		} else {
			realSize = desiredSize;
		}
		//Bottom Left anchoring of the layer
		myTransform.anchorMin = myTransform.anchorMax = new Vector2(0,0);
		myTransform.pivot = new Vector2(0, 0);

		//Configure position
		if (startPositionAnchor == StartAnchor.TopLeft) {
			myTransform.anchoredPosition = new Vector2(0, parentTransform.rect.height - realSize.y);
		} else if (startPositionAnchor == StartAnchor.TopCenter) {
			myTransform.anchoredPosition = new Vector2(parentTransform.rect.width / 2 - realSize.x / 2, parentTransform.rect.height - realSize.y);
		} else if (startPositionAnchor == StartAnchor.TopRight) {
			myTransform.anchoredPosition = new Vector2(parentTransform.rect.width - realSize.x, parentTransform.rect.height - realSize.y);
		} else if (startPositionAnchor == StartAnchor.MiddleLeft) {
			myTransform.anchoredPosition = new Vector2(0, parentTransform.rect.height/2 - realSize.y/2);
		} else if (startPositionAnchor == StartAnchor.MiddleCenter) {
			myTransform.anchoredPosition = new Vector2(parentTransform.rect.width / 2 - realSize.x / 2, parentTransform.rect.height / 2 - realSize.y / 2);
		} else if (startPositionAnchor == StartAnchor.MiddleRight) {
			myTransform.anchoredPosition = new Vector2(parentTransform.rect.width - realSize.x, parentTransform.rect.height / 2 - realSize.y / 2);
		} else if (startPositionAnchor == StartAnchor.BottomLeft) {
			myTransform.anchoredPosition = new Vector2(0, 0);
		} else if (startPositionAnchor == StartAnchor.BottomCenter) {
			myTransform.anchoredPosition = new Vector2(parentTransform.rect.width / 2 - realSize.x / 2, 0);
		} else if (startPositionAnchor == StartAnchor.BottomRight) {
			myTransform.anchoredPosition = new Vector2(parentTransform.rect.width - realSize.x, 0);
		} else if (percentageCustomStartPosition) {
			// A percentage maps 0 to the left or bottom edge and 1 to the right or top edge. For
			// example, with a parent 1000 wide, an element 200 wide and x = 0.5, the result is 500
			// - 100 = 400, which centres it. This still reads the old rect size, because sizeDelta
			// is set afterwards.
			myTransform.anchoredPosition = new Vector2(customStartPosition.x * parentTransform.rect.width - customStartPosition.x * myTransform.rect.width,
				customStartPosition.y * parentTransform.rect.height - customStartPosition.y * myTransform.rect.height);
		} else {
			myTransform.anchoredPosition = customStartPosition;
		}

		//Configure size
		myTransform.sizeDelta = new Vector2(realSize.x, realSize.y);
	}

	private Vector2  GetValidPosition(Vector2 desiredPosition) {
		// sideOffset lets the element go past the edge by that amount (positive) or stop short of
		// it (negative). As a percentage it scales by the element's smaller side.
		if (percentageSideOffset) {
			realSideOffset = sideOffset * Mathf.Min(myTransform.rect.width, myTransform.rect.height);
		} else {
			realSideOffset = sideOffset;
		}
		if (desiredPosition.x < 0 - realSideOffset) {
			desiredPosition.x = 0 - realSideOffset;
		}else if (desiredPosition.x > parentTransform.rect.width - myTransform.rect.width + realSideOffset) {
			desiredPosition.x = parentTransform.rect.width - myTransform.rect.width + realSideOffset;
		}
		if (desiredPosition.y < 0 - realSideOffset) {
			desiredPosition.y = 0 - realSideOffset;
		} else if (desiredPosition.y > parentTransform.rect.height - myTransform.rect.height + realSideOffset) {
			desiredPosition.y = parentTransform.rect.height - myTransform.rect.height + realSideOffset;
		}
		return desiredPosition;
	}

	private Vector2 GetStickPosition() {
		if (percentageSideOffset) {
			realSideOffset = sideOffset * Mathf.Min(myTransform.rect.width, myTransform.rect.height);
		} else {
			realSideOffset = sideOffset;
		}
		float distRight = parentTransform.rect.width - (myTransform.anchoredPosition.x + myTransform.rect.width);
		float distLeft = myTransform.anchoredPosition.x;
		float distUp = parentTransform.rect.height - (myTransform.anchoredPosition.y + myTransform.rect.height);
		float distDown = myTransform.anchoredPosition.y;
		// Picks the nearest edge, and ties go in order right, left, up, down. Only the axis facing
		// that edge changes.
		if (distRight <= distLeft && distRight <= distUp && distRight <= distDown) {
			return new Vector2(parentTransform.rect.width - myTransform.rect.width + realSideOffset, myTransform.anchoredPosition.y);
		} else if (distLeft <= distUp && distLeft <= distDown) {
			return new Vector2(0 - realSideOffset, myTransform.anchoredPosition.y);
		} else if (distUp <= distDown) {
			return new Vector2(myTransform.anchoredPosition.x, parentTransform.rect.height - myTransform.rect.height + realSideOffset);
		} else {
			return new Vector2(myTransform.anchoredPosition.x, 0 - realSideOffset);
		}
	}

	private void ComputeStick() {
		//If we stick to a position, check whether the threshold is surpassed
		if (stickToPosition) {
            if (changeToStickToSideWhenMovedOverThreshold)
            {
                // If percentageThreshold is set, the threshold scales by the parent's smaller
                // side. For example, 0.15 * 800 gives 120 units. Moving past it turns the drag
                // into stick-to-side for good, because the flags are changed.
                if (Vector2.Distance(myTransform.anchoredPosition, dragStartTransformPosition) > moveThreshold * (percentageThreshold ? Mathf.Min(parentTransform.rect.width, parentTransform.rect.height) : 1))
                {
                    stickToSide = true;
                    stickToPosition = false;
                }
                else
                {
                    stickOrigin = new Vector2(myTransform.anchoredPosition.x, myTransform.anchoredPosition.y);
                    if (percentageStickToPositionDestination)
                    {
                        stickDestination = new Vector2(stickToPositionDestination.x * parentTransform.rect.width - stickToPositionDestination.x * myTransform.rect.width,
                        stickToPositionDestination.y * parentTransform.rect.height - stickToPositionDestination.y * myTransform.rect.height);
                    }
                    else
                    {
                        stickDestination = stickToPositionDestination;
                    }
                }
            }
            else
            {
                stickOrigin = new Vector2(myTransform.anchoredPosition.x, myTransform.anchoredPosition.y);
                if(percentageStickToPositionDestination)
			    {
				    stickDestination = new Vector2(stickToPositionDestination.x * parentTransform.rect.width - stickToPositionDestination.x * myTransform.rect.width,
					    stickToPositionDestination.y * parentTransform.rect.height - stickToPositionDestination.y * myTransform.rect.height);
			    }else
			    {
				    stickDestination = stickToPositionDestination;
			    }
            }
		}
		//If stick to the position wasn't there to write stickDestination it's configured here
		if (stickToSide) {
			stickOrigin = new Vector2(myTransform.anchoredPosition.x, myTransform.anchoredPosition.y);
			stickDestination = GetStickPosition();
		}
	}

	private void OnPointerDown() {
		pointerDownFrames = 0;
		isDragging = true;
		isAtRest = false;
		dragStartMousePosition = Input.mousePosition;
		dragStartTransformPosition = new Vector2(myTransform.anchoredPosition.x, myTransform.anchoredPosition.y);
	}

	private void OnPointerUp() {
		pointerDownFrames = -1;
		isDragging = false;
		lastDragEndedAt = TimeManager.time;
		// A press that did not move puts the position back exactly and ends without sticking or
		// throwing.
		if (myTransform.anchoredPosition.x.AlmostEqual(dragStartTransformPosition.x) && myTransform.anchoredPosition.y.AlmostEqual(dragStartTransformPosition.y)) {
            myTransform.anchoredPosition = dragStartTransformPosition;
			isAtRest = true;
		} else if (enableThrowAway) {
			Vector2[] vectorsArray = movementBuffer.ToArray();
			float[] timesArray = timeBuffer.ToArray();
			// Speed is the summed fraction of the parent per second over the last four frames at
			// most. If no frames were buffered the result is 0/0 = NaN, which fails the comparison
			// and falls through to sticking.
			float speed = VectorArrayMagnitude(vectorsArray) / ArraySum(timesArray);
			if (speed > throwAwaySpeed) {
				isThrowingAway = true;
				Vector2 direction = VectorArrayDirection(vectorsArray);
				// Converts the fraction speed back into parent units per second, along the
				// averaged direction.
				throwAwayMovement = direction * speed * Mathf.Max(parentTransform.rect.width, parentTransform.rect.height);
			} else {
				ComputeStick();
			}
		} else {
			ComputeStick();
		}
		// The buffers are cleared on every release so old frames never feed the next throw.
		movementBuffer.Clear();
		timeBuffer.Clear();
	}


	private float ArraySum(float[] array) {
		if (array == null || array.Length == 0) {
			return 0;
		}
		float sum = 0;
		for (int i = 0; i < array.Length; i++) {
			sum += array[i];
		}
		return sum;
	}

	private float ArrayAverage(float[] array) {
		if (array == null || array.Length == 0) {
			return 0;
		}
		float sum = 0;
		for (int i = 0; i < array.Length; i++) {
			sum += array[i];
		}
		return sum / array.Length;
	}

	private Vector2 VectorArrayDirection(Vector2[] array) {
		if (array == null || array.Length == 0) {
			return Vector2.zero;
		}
		Vector2 sum = new Vector2(0, 0);
		for (int i = 0; i < array.Length; i++) {
			sum += array[i];
		}
		sum.Normalize();
		return sum;
	}

	private float VectorArrayMagnitude(Vector2[] array) {
		if (array == null || array.Length == 0) {
			return 0;
		}
		Vector2 sum = new Vector2(0, 0);
		for (int i = 0; i < array.Length; i++) {
			sum += array[i];
		}
		return sum.magnitude;
	}

	//############################# Public methods ####################################




	/// <summary>
	/// Reset the position of the element t it's original position.
	/// </summary>
	public void Reset() {
		if (!initialized) {
			Initialize();
		} else {
			ConfigureSize();
			pointerDownFrames = -1;
			isDragging = false;
			isAtRest = true;
		}
	}

	/// <summary>
	/// Gets the current position.
	/// </summary>
	/// <returns>The current position.</returns>
	public Vector2 GetCurrentPosition() {
		if (!initialized) {
			Initialize();
		}
		return myTransform.anchoredPosition;
	}

	/// <summary>
	/// Sets the position.
	/// </summary>
	/// <param name="position">Position.</param>
	public void SetPositon(Vector2 position) {
		if (!initialized) {
			Initialize();
		}
		myTransform.anchoredPosition = position;
	}

	/// <summary>
	/// Ignores the touch imediately, if the touch haven't been used yet.
	/// </summary>
	public void IgnoreTouch() {
		// Before a press, the next press is blocked for one frame. Within the first two drag
		// frames, the press is undone and the element goes back to its start position. Any later
		// drag is left alone.
		if (pointerDownFrames < 0) {
			ignoreTouch = true;
		} else if (pointerDownFrames == 0|| pointerDownFrames == 1) {
			ignoreTouch = false;
			pointerDownFrames = -1;
			isDragging = false;
			myTransform.anchoredPosition = dragStartTransformPosition;
			isAtRest = true;
			movementBuffer.Clear();
			timeBuffer.Clear();
		}
	}

	/// <summary>
	/// Sets the stick to side active.
	/// </summary>
	public void SetStickToSide() {
		stickToSide = true;
		stickToPosition = false;
	}

	/// <summary>
	/// Sets the stick to side active, with custom parameters.
	/// </summary>
	/// <param name="stickAnimationDuration">Stick animation duration.</param>
	/// <param name="stickEasing">Whether to use an easing for sticking or not.</param>
	public void SetStickToSide(float stickAnimationDuration, bool stickEasing = true) {
		stickToSide = true;
		stickToPosition = false;
		this.stickAnimationDuration = stickAnimationDuration;
		this.stickEasing = stickEasing;
	}

	/// <summary>
	/// Sets the stick to position active.
	/// </summary>
	public void SetStickToPosition() {
		stickToSide = false;
		stickToPosition = true;
	}

	/// <summary>
	/// Sets the stick to position active, with custom parameters
	/// </summary>
	/// <param name="stickToPositionDestination">Stick to position destination.</param>
	/// <param name="stickAnimationDuration">Stick animation duration.</param>
	/// <param name="stickEasing">Whether to use an easing for sticking or not.</param>
	public void SetStickToPosition(Vector2 stickToPositionDestination, float stickAnimationDuration, bool stickEasing = true) {
		stickToSide = false;
		stickToPosition = true;
		this.stickToPositionDestination = stickToPositionDestination;
		this.stickAnimationDuration = stickAnimationDuration;
		this.stickEasing = stickEasing;
	}

	/// <summary>
	/// Unlike the overload, this does not initialize first, so it needs Start or Initialize to have
	/// run before it is called.
	/// </summary>
	public void SetStickToCurrentPosition() {
		stickToSide = false;
		stickToPosition = true;
		stickToPositionDestination = myTransform.anchoredPosition;
	}

	public void SetStickToCurrentPosition(float stickAnimationDuration, bool stickEasing = true) {
		if (!initialized) {
			Initialize();
		}
		SetStickToPosition(myTransform.anchoredPosition, stickAnimationDuration, stickEasing);
	}

	/// <summary>
	/// Sets stick to side and stick to position to false
	/// </summary>
	public void SetNoStick() {
		stickToSide = false;
		stickToPosition = false;
	}

	/// <summary>
	/// Starts the stick animation from the current position without a drag. Without a stick mode
	/// set, it does nothing.
	/// </summary>
	public void Stick() {
		if (!initialized) {
			Initialize();
		}
		if (stickToSide || stickToPosition) {
			pointerDownFrames = -1;
			isDragging = false;
			isAtRest = false;
			lastDragEndedAt = TimeManager.time;
			ComputeStick();
		}
	}

	//################################# Enums #########################################

	public enum StartAnchor {
		TopLeft,
		TopCenter,
		TopRight,
		MiddleLeft, 
		MiddleCenter,
		MiddleRight,
		BottomLeft,
		BottomCenter,
		BottomRight,
		Custom
	}
}
