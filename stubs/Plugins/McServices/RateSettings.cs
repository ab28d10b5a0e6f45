// Stand-in for the rating service (Mit_McServices.Rate): the settings the game hands to it.
namespace Mit_McServices.Rate.Settings
{
    public class RateTexts
    {
        public readonly string Description;
        public readonly string Invite;
        public readonly string Later;
        public readonly string Ok;

        public RateTexts(string description, string invite, string later, string ok)
        {
            Description = description;
            Invite = invite;
            Later = later;
            Ok = ok;
        }
    }

    public class RateSettings
    {
        public bool WillUseNativePopup { get; set; }
        public RateTexts Texts { get; set; }
        public float MinimumActiveTimePerSession { get; set; }
        public int QuestionLimitPerVersion { get; set; }
        public int MinimumSessionStarts { get; set; }
        public int MinimumDaysInterval { get; set; }
        public int MinimumPositiveExperiences { get; set; }
        public bool ShouldUseIOSNativePopup { get; set; }
    }
}
