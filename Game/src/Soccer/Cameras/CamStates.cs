/*
 * Camera modes for striker and goalkeeper setup, ball following, replays and lucky shots.
 */
namespace Soccer.Cameras
{
    public enum CamStates
    {
        None,
        PrepareStriker,
        PrepareStrikerReplay,
        StrikerBallFollow,
        StrikerBallReplayFollow,
        StrikerBallLuckyShotFollow,
        PrepareGoalkeeper,
        GoalkeeperBallFollow
    }
}
