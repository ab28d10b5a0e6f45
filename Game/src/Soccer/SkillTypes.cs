/*
 * Lists the kinds of skill that SkillData.Type can hold.
 */
namespace Soccer
{
    public enum SkillTypes
    {
        Power,
        Accuracy,
        Curve,
        Goalkeeping
    }
}
