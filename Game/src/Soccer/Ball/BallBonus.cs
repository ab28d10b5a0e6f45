using UnityEngine;

namespace Soccer.Ball
{
    // The ball's bonuses: the thunder (fire) ball, charged by hitting targets, and the lucky
    // (gold) ball. Progress goes from 0 to 1; at 1 the next shot is a thunder ball.
    public class BallBonus : MonoBehaviour
    {
        public bool thunderBonus;
        public bool goldBonus;
        public bool disabled;
        public float thunderProgress;
        // Share of the progress lost per second while it is charging.
        public float progressDecay = 0.02f;
        public ParticleSystem thunderParticles;
        public ParticleSystem goldParticles;

        bool keepProgress;
        bool futureGoldBonus;

        public bool FutureGoldBonus { get { return futureGoldBonus; } }

        public void Enable()
        {
            disabled = false;
        }

        public void Disable()
        {
            disabled = true;
            SetThunderBonus(false, false);
            SetGoldBonus(false);
        }

        public void SetThunderBonus(bool active)
        {
            SetThunderBonus(active, false);
        }

        // keepProgress leaves the charge where it is instead of emptying it.
        public void SetThunderBonus(bool active, bool keepProgress)
        {
            thunderBonus = active && !disabled;
            this.keepProgress = keepProgress;
            if (!thunderBonus && !keepProgress)
                thunderProgress = 0f;
            UpdateParams();
        }

        public void SetGoldBonus(bool active)
        {
            goldBonus = active && !disabled;
            UpdateParams();
        }

        // The lucky ball for the next shot: it turns on once the ball is at rest.
        public void ActivateFutureGoldBonus()
        {
            futureGoldBonus = true;
        }

        void Update()
        {
            if (!futureGoldBonus)
                return;
            BallPhysics ball = GetComponent<BallPhysics>();
            if (ball != null && ball.physicsEnabled)
                return;
            futureGoldBonus = false;
            SetGoldBonus(true);
        }

        public void SetThunderProgress(float progress)
        {
            thunderProgress = Mathf.Clamp01(progress);
            if (thunderProgress >= 1f)
                SetThunderBonus(true, true);
        }

        public void AddThunderProgress(float amount)
        {
            if (disabled)
                return;
            SetThunderProgress(thunderProgress + amount);
        }

        public void UpdateBonusProgress(float decreaseMultiplier)
        {
            if (disabled || thunderBonus || thunderProgress <= 0f)
                return;
            thunderProgress = Mathf.Max(0f, thunderProgress - progressDecay * decreaseMultiplier * Time.deltaTime);
        }

        public void ResetParams()
        {
            thunderBonus = false;
            goldBonus = false;
            thunderProgress = 0f;
            keepProgress = false;
            futureGoldBonus = false;
            UpdateParams();
        }

        public void ResetBonusParticles()
        {
            if (thunderParticles != null)
                thunderParticles.Stop();
            if (goldParticles != null)
                goldParticles.Stop();
        }

        public void UpdateParams()
        {
            if (thunderParticles != null)
            {
                if (thunderBonus) thunderParticles.Play(); else thunderParticles.Stop();
            }
            if (goldParticles != null)
            {
                if (goldBonus) goldParticles.Play(); else goldParticles.Stop();
            }
        }
    }
}
