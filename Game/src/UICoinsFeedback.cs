/*
 * Drives a burst of flying coins. SpawnCoins points the floating image controller from the given
 * position to the currency bar's coin icon and starts it. Update counts the coins down by the same
 * interval and stops the controller when none remain. Instance holds the most recently awoken
 * object.
 */
using UnityEngine;

/// <summary>
/// Coins flying from a point of the UI to the currency bar's coins icon, one every interval.
/// </summary>
public class UICoinsFeedback : MonoBehaviour
{
    public static UICoinsFeedback Instance { get; private set; }

    public UIFloatingImageController flyingCoins;

    private int toSpawn;

    private float interval;

    private float timer;

    public int PendingCoins
    {
        get { return toSpawn; }
    }

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void SpawnCoins(int count, Vector3 from, float spawnInterval)
    {
        toSpawn = count;
        interval = spawnInterval;
        timer = 0f;
        if (flyingCoins == null)
        {
            // Without a controller the count is still set, so Update counts the coins down with
            // nothing to stop.
            return;
        }
        flyingCoins.startPos = from;
        CurrencyBarManager bar = Manager<CurrencyBarManager>.Get();
        if (bar != null && bar.CurrencyBar != null && bar.CurrencyBar.softCurrencyIcon != null)
        {
            // Without a currency bar icon, the previous end position is kept.
            flyingCoins.endPos = bar.CurrencyBar.softCurrencyIcon.transform.position;
        }
        flyingCoins.spawnInterval = spawnInterval;
        flyingCoins.StartSpawn();
    }

    private void Update()
    {
        if (toSpawn <= 0)
        {
            return;
        }
        timer += Time.unscaledDeltaTime;
        // A long frame uses up several coins. Example: interval 0.1 and a 0.25 s frame take two
        // coins and leave 0.05 on the timer.
        while (toSpawn > 0 && timer >= interval)
        {
            // The 0.0001 floor makes each pass lower the timer even with an interval of 0, so the
            // loop ends.
            timer -= Mathf.Max(interval, 0.0001f);
            toSpawn--;
        }
        if (toSpawn <= 0 && flyingCoins != null)
        {
            flyingCoins.StopSpawn();
        }
    }
}
