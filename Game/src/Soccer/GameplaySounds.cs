/*
 * Drives the stadium sounds through GameAudioManager: a looped ambience started and stopped by
 * hand, a whistle on demand and crowd chants picked at random. Update plays the chants: after
 * StartRandomSounds, each chant follows the previous one by a random interval between the min and
 * max until StopRandomSounds. The flags change even without an audio manager, so they report what
 * was asked for, not what is heard.
 */
using UnityEngine;

namespace Soccer
{
    // The stadium's sounds during a match: the crowd's ambience, random chants and the
    // referee's whistle.
    public class GameplaySounds : MonoBehaviour
    {
        public string ambientSound = "stadium_ambient";
        public string whistleSound = "referee_whistle";
        public string[] randomSounds = { "crowd_chant_1", "crowd_chant_2", "crowd_chant_3" };
        public float randomIntervalMin = 6f;
        public float randomIntervalMax = 14f;

        bool randomSoundsOn;
        float nextRandom;

        public bool AmbientPlaying { get; private set; }
        public bool RandomSoundsPlaying { get { return randomSoundsOn; } }

        public void PlayAmbientSound()
        {
            AmbientPlaying = true;
            if (GameAudioManager.Instance != null)
                GameAudioManager.Instance.PlaySound(ambientSound, true);
        }

        public void StopAmbientSound()
        {
            AmbientPlaying = false;
            if (GameAudioManager.Instance != null)
                GameAudioManager.Instance.StopSound(ambientSound);
        }

        public void StartRandomSounds()
        {
            randomSoundsOn = true;
            // The first chant waits a full random interval instead of playing at once.
            nextRandom = Time.time + Random.Range(randomIntervalMin, randomIntervalMax);
        }

        public void StopRandomSounds()
        {
            randomSoundsOn = false;
        }

        public void PlayWistle()
        {
            if (GameAudioManager.Instance != null)
                GameAudioManager.Instance.PlaySound(whistleSound);
        }

        void Update()
        {
            if (!randomSoundsOn || Time.time < nextRandom || randomSounds.Length == 0)
                return;
            // With the defaults, a chant at time 100 schedules the next one between 106 and 114.
            nextRandom = Time.time + Random.Range(randomIntervalMin, randomIntervalMax);
            if (GameAudioManager.Instance != null)
                GameAudioManager.Instance.PlaySound(randomSounds[Random.Range(0, randomSounds.Length)]);
        }
    }
}
