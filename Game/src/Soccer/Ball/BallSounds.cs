/*
 * Plays the ball's sounds through the shared GameAudioManager, picking the thunder variants when
 * this object's BallBonus has its thunder bonus set. The shot coroutine plays the kick and, for
 * thunder, starts a looped sound that StopThunderLoop ends later; the fire ring is a single sound
 * played on demand. Without an audio manager instance every call is silent.
 */
using System.Collections;
using UnityEngine;

namespace Soccer.Ball
{
    // The ball's sounds: the kick, the fire ring and the thunder ball's loop.
    public class BallSounds : MonoBehaviour
    {
        public string kickSound = "ball_kick";
        public string thunderKickSound = "ball_kick_thunder";
        public string thunderLoopSound = "thunder_loop";
        public string fireRingSound = "fire_ring";

        /// <summary>
        /// Set only when the loop was really started, so StopThunderLoop never stops a loop this
        /// ball did not begin.
        /// </summary>
        bool thunderLoopPlaying;

        public IEnumerator OnShot(float delay)
        {
            if (delay > 0f)
                yield return new WaitForSeconds(delay);
            BallBonus bonus = GetComponent<BallBonus>();
            bool thunder = bonus != null && bonus.thunderBonus;
            if (GameAudioManager.Instance != null)
            {
                GameAudioManager.Instance.PlaySound(thunder ? thunderKickSound : kickSound, false);
                if (thunder)
                {
                    GameAudioManager.Instance.PlaySound(thunderLoopSound, true);
                    thunderLoopPlaying = true;
                }
            }
        }

        public void PlayFireRing()
        {
            if (GameAudioManager.Instance != null)
                GameAudioManager.Instance.PlaySound(fireRingSound, false);
        }

        public void StopThunderLoop()
        {
            if (thunderLoopPlaying && GameAudioManager.Instance != null)
                GameAudioManager.Instance.StopSound(thunderLoopSound);
            thunderLoopPlaying = false;
        }
    }
}
