// Stand-in for the rating service (Mit_McServices.Rate): the popup callbacks a native popup reports through.
namespace Mit_McServices.Rate.ManagerDelegate
{
    public interface RateManagerDeleagate
    {
        void PopupWillAppearBehaviour();
        void PopupDidAppearBehaviour();
        void PopupWillDisappearBehaviour();
        void PopupDidDisappearBehaviour();
    }
}
