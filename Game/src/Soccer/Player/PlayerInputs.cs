/*
 * Each swipe is kept as a list of timed screen-pixel samples. startTouch begins the list and
 * raises Begin. moveTouch adds a sample, tells the GameplayManager whether the swipe so far is
 * good, and raises Exec. endTouch adds the last sample, turns the list into lastTouch through
 * Measure, judges the shot and raises End. Update feeds these calls from the first touch, or from
 * the left mouse button when no finger is down. isTouching lets only one swipe run at a time and
 * makes move and end calls outside a swipe do nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soccer.Player
{
    // Reads the swipe of a shot from the touch screen (or the mouse) and hands it to the
    // GameplayManager: Begin on touch down, Exec while moving, End on release with the swipe's
    // measures in lastTouch.
    public class PlayerInputs : MonoBehaviour
    {
        public enum TouchState
        {
            Begin,
            Exec,
            End,
            Cancel
        }

        public class TouchData
        {
            public Vector2 startPostion;
            public Vector2 endPosition;
            // Seconds.
            public float duration;
            // Inches.
            public float length;
            // Inches per second.
            public float speed;
            // Sideways bend of the swipe, in pixels: positive when it bulges to the right of the
            // line from start to end.
            public float lateralInput;
        }

        /// <summary>
        /// One point of a swipe in screen pixels, with the Time.time it was read.
        /// </summary>
        struct Sample
        {
            public Vector2 position;
            public float time;
        }

        public bool inputsEnabled;
        public bool isTouching;
        /// <summary>
        /// Only cleared in this class. While it is true, a swipe that ends is never good.
        /// </summary>
        public bool isTouchingUI;
        public GhostLineRenderer ghostLine;
        // Shortest swipe, in inches, that counts as a shot.
        public float minSwipeLength = 0.25f;

        /// <summary>
        /// Replaced at each start, with start and end at the touch point and zero measures, and
        /// again at each end by Measure.
        /// </summary>
        public TouchData lastTouch = new TouchData();

        public event Action<TouchState, bool> touchEvent;

        /// <summary>
        /// The current swipe's points in order; empty between swipes.
        /// </summary>
        readonly List<Sample> samples = new List<Sample>();

        public void EnableInputs()
        {
            inputsEnabled = true;
        }

        public void DisableInputs()
        {
            // Drops a swipe in progress without raising End or telling the manager.
            inputsEnabled = false;
            isTouching = false;
            samples.Clear();
            DisableLine();
        }

        public void ResetInputs()
        {
            // Unlike DisableInputs, this leaves inputsEnabled as it is.
            isTouching = false;
            isTouchingUI = false;
            samples.Clear();
            lastTouch = new TouchData();
            DisableLine();
        }

        public void RemoveAllEvents()
        {
            touchEvent = null;
        }

        public void DisableLine()
        {
            if (ghostLine != null)
                ghostLine.Hide();
        }

        public bool startTouch(Vector2 position)
        {
            // Refuses while disabled or while a swipe is running, so a second press cannot restart
            // the swipe.
            if (!inputsEnabled || isTouching)
                return false;

            isTouching = true;
            samples.Clear();
            samples.Add(new Sample { position = position, time = Time.time });
            lastTouch = new TouchData { startPostion = position, endPosition = position };
            // Begin is always raised as good.
            Fire(TouchState.Begin, true);
            return true;
        }

        public void moveTouch(Vector2 position)
        {
            if (!isTouching)
                return;

            samples.Add(new Sample { position = position, time = Time.time });
            // Judges only the straight line from the first point to the current one; bends along
            // the way do not count.
            bool good = inputsEnabled && IsGoodSwipe(samples[0].position, position);
            GameplayManager manager = Manager<GameplayManager>.Get();
            // The manager hears Exec only after the game has started, while touchEvent listeners
            // always hear it.
            if (manager != null && manager.gameStarted)
                manager.OnExecTouch(good);
            Fire(TouchState.Exec, good);
        }

        public void endTouch(Vector2 position)
        {
            if (!isTouching)
                return;

            isTouching = false;
            samples.Add(new Sample { position = position, time = Time.time });
            lastTouch = Measure();
            // Example: an upward swipe of 0.2 inches is rejected by the default minSwipeLength of
            // 0.25.
            bool good = inputsEnabled && !isTouchingUI && IsGoodSwipe(lastTouch.startPostion, lastTouch.endPosition) && lastTouch.length >= minSwipeLength;
            // Cleared only after Measure has read the samples.
            samples.Clear();

            GameplayManager manager = Manager<GameplayManager>.Get();
            // The manager hears the result before touchEvent listeners do.
            if (manager != null)
                manager.OnEndTouch(good);
            Fire(TouchState.End, good);
        }

        // Inches per second of the last stretch of the swipe being drawn.
        public float GetCurrentTouchSpeed()
        {
            if (samples.Count < 2)
                return 0f;
            // Spans at most the last four samples: with 10 samples it measures from index 6 to
            // index 9.
            Sample a = samples[Mathf.Max(0, samples.Count - 4)];
            Sample b = samples[samples.Count - 1];
            float dt = b.time - a.time;
            // Samples read in the same frame share one time, which gives zero here.
            if (dt <= 0f)
                return 0f;
            return InputUtils.PixelsToInches((b.position - a.position).magnitude) / dt;
        }

        void Update()
        {
            if (Input.touchCount > 0)
            {
                // A stationary finger still adds a sample each frame, which lengthens the duration
                // but not the length.
                Touch touch = Input.GetTouch(0);
                // Touch input takes priority over the mouse. Any phase other than Began, Moved or
                // Stationary, such as Ended or Canceled, goes to endTouch.
                if (touch.phase == TouchPhase.Began)
                    BeginFromDevice(touch.position);
                else if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
                    moveTouch(touch.position);
                else
                    endTouch(touch.position);
            }
            else if (Input.GetMouseButtonDown(0))
            {
                BeginFromDevice(Input.mousePosition);
            }
            else if (Input.GetMouseButton(0))
            {
                moveTouch(Input.mousePosition);
            }
            else if (Input.GetMouseButtonUp(0))
            {
                endTouch(Input.mousePosition);
            }
        }

        void BeginFromDevice(Vector2 position)
        {
            // Only device input reaches OnStartTouch, so a direct startTouch call raises Begin
            // alone. Begin fires before the manager is told.
            if (startTouch(position))
            {
                GameplayManager manager = Manager<GameplayManager>.Get();
                if (manager != null)
                    manager.OnStartTouch();
            }
        }

        // A shot swipe goes up the screen.
        static bool IsGoodSwipe(Vector2 start, Vector2 end)
        {
            // Screen y grows upward from the bottom of the screen, so this asks for an upward
            // swipe.
            return end.y > start.y;
        }

        /// <summary>
        /// Needs at least one sample, and endTouch always adds one before calling it.
        /// </summary>
        TouchData Measure()
        {
            Sample first = samples[0];
            Sample last = samples[samples.Count - 1];
            // Duration is at least 0.01 s, so a swipe read within one frame does not divide by
            // zero.
            var data = new TouchData
            {
                startPostion = first.position,
                endPosition = last.position,
                duration = Mathf.Max(last.time - first.time, 0.01f)
            };

            // Length follows the path, not the straight line: points (0,0), (30,40) and (60,80)
            // give 50 + 50 = 100 pixels before conversion to inches.
            float pixels = 0f;
            for (int i = 1; i < samples.Count; ++i)
                pixels += (samples[i].position - samples[i - 1].position).magnitude;
            data.length = InputUtils.PixelsToInches(pixels);
            data.speed = data.length / data.duration;

            Vector2 chord = last.position - first.position;
            float chordLength = chord.magnitude;
            // When start and end are at the same point there is no direction, and lateralInput
            // stays 0.
            if (chordLength > 1e-3f)
            {
                Vector2 dir = chord / chordLength;
                float bend = 0f;
                // The end points lie on the chord, so only the inner points are measured. The one
                // farthest from the chord wins, with its sign.
                for (int i = 1; i < samples.Count - 1; ++i)
                {
                    // Example: a swipe from (0,0) to (0,100) has dir (0,1), and an inner point
                    // (20,50) gives side = 1·20 − 0·50 = 20, to the right.
                    Vector2 p = samples[i].position - first.position;
                    // Positive to the right of the swipe direction.
                    float side = dir.y * p.x - dir.x * p.y;
                    if (Mathf.Abs(side) > Mathf.Abs(bend))
                        bend = side;
                }
                data.lateralInput = bend;
            }
            return data;
        }

        void Fire(TouchState state, bool good)
        {
            // Handlers run in the order they were added.
            if (touchEvent != null)
                touchEvent(state, good);
        }
    }
}
