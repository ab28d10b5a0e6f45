/// <summary>Told when the event data it asked the special events manager for has loaded.</summary>
public interface ISpecialEventStateListener
{
    void OnEventRamDataLoaded(int eventId, SpecialEventDataSO scriptableObject);

    void OnCupRamDataLoaded(SpecialEventCupSO scriptableObject);
}
