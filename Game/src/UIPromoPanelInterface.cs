/// <summary>
/// Contract for promo panels: show and hide hooks and an active check.
/// </summary>
public interface UIPromoPanelInterface
{
    void OnShow();
    void OnHide();
    bool IsActive();
}
