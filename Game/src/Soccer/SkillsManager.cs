/*
 * Keeps the player's list of Skill objects. Initialize rebuilds it from the configuration and
 * carries each skill's quantity and level over by ID. The lookups by ID, type or quantity ID
 * return the first match or null. The update methods change those Skill objects in place, so
 * callers holding a Skill see the changes. Instance is set in Awake and is cleared only by the
 * same component.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Soccer
{
    /// <summary>
    /// The player's skills: built from the configuration's skill list, with levels and upgrade
    /// cards from the player's products.
    /// </summary>
    public class SkillsManager : MonoBehaviour
    {
        public static SkillsManager Instance { get; private set; }

        private List<Skill> skills = new List<Skill>();
        private BallObj currentBall;

        void Awake()
        {
            Instance = this;
        }

        void OnDestroy()
        {
            // The check means that destroying an older component does not clear a newer Instance.
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>
        /// Takes the configured skills, keeping the level and quantity of those already known.
        /// </summary>
        public void Initialize(List<Skill> configuredSkills)
        {
            List<Skill> newSkills = new List<Skill>();
            if (configuredSkills != null)
            {
                foreach (Skill configured in configuredSkills)
                {
                    // At this point skills still holds the previous list, because it is only
                    // replaced below. That is what lets an already known skill keep its level and
                    // cards across a configuration reload.
                    Skill existing = GetSkill(configured.ID);
                    newSkills.Add(new Skill(configured.SkillData, existing != null ? existing.Quantity : configured.Quantity, existing != null ? existing.Level : configured.Level));
                }
            }
            // The whole list is replaced. A list returned earlier by GetAllSkills still holds the
            // old Skill objects, which later updates no longer reach.
            skills = newSkills;
        }

        public void OnConfigDataParsed()
        {
            if (ConfigurationManager.Instance != null)
            {
                Initialize(ConfigurationManager.Instance.getSkillList());
            }
        }

        public List<Skill> GetAllSkills()
        {
            // This returns the live list rather than a copy, so changes made by the caller affect
            // the manager.
            return skills;
        }

        public Skill GetSkill(int id)
        {
            return skills.Find(s => s.ID == id);
        }

        public Skill GetSkill(SkillTypes type)
        {
            return skills.Find(s => s.Type == type);
        }

        public Skill GetSkillByQuantityId(int quantityId)
        {
            return skills.Find(s => s.SkillData.QuantityId == quantityId);
        }

        public void UpdateSkillQuantity(int id, int quantity, int level)
        {
            Skill skill = GetSkill(id);
            if (skill != null)
            {
                skill.Quantity = quantity;
                // The level is clamped to 1..MaxLevel. For example, with three levels, 5 becomes 3
                // and 0 becomes 1.
                skill.Level = Mathf.Clamp(level, 1, skill.SkillData.MaxLevel);
            }
        }

        public void UpdateSkillQuantityByQuantityId(int quantityId, int quantity)
        {
            Skill skill = GetSkillByQuantityId(quantityId);
            if (skill != null)
            {
                skill.Quantity = quantity;
            }
        }

        public void ResetSkills()
        {
            foreach (Skill skill in skills)
            {
                skill.Level = 1;
                skill.Quantity = 0;
            }
        }

        /// <summary>
        /// An upgrade bought on the server raises the skill one level and uses one card.
        /// </summary>
        public void OnUpgradeSkillResults(soccer.purchase_other_result data)
        {
            int id;
            // purchase_id must parse as a skill ID. Otherwise the result is ignored.
            if (data == null || !int.TryParse(data.purchase_id, out id))
            {
                return;
            }
            Skill skill = GetSkill(id);
            if (skill != null && !skill.IsMaxLevel)
            {
                skill.Level++;
                // Max keeps the card count at 0 rather than negative when an upgrade arrives with
                // no cards left.
                skill.Quantity = Mathf.Max(0, skill.Quantity - 1);
            }
        }

        public void UpdatePlayerSkill(BallObj ball)
        {
            currentBall = ball;
        }

        public BallObj CurrentBall
        {
            get { return currentBall; }
        }

        public int GetPossibleStatUpgradeCount()
        {
            int count = 0;
            foreach (Skill skill in skills)
            {
                // This counts the skills whose own CanUpgrade reports true.
                if (skill.CanUpgrade)
                {
                    count++;
                }
            }
            return count;
        }
    }
}
