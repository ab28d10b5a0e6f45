using System.Collections.Generic;
using UnityEngine;
using Soccer;
using Soccer.Ball;

// The box takedown minigame: a stack of boxes to knock down shot by shot. A new stack spawns when
// the last one is down; each box down is a point of the in-game page's score, and a shot that knocks
// nothing down costs a life.
public class BoxTakedownChallengeManager : Manager<BoxTakedownChallengeManager>
{
    public MinigameBox boxPrefab;
    public Transform spawnPoint;
    public int rows = 3;
    public float boxSize = 0.5f;
    public float settledSpeed = 0.1f;

    readonly List<MinigameBox> boxes = new List<MinigameBox>();
    MiniGameData data;
    bool ongoing;
    bool shotOngoing;
    int downBeforeShot;

    public int BoxesDown { get; private set; }
    public int Stacks { get; private set; }
    public int Misses { get; private set; }

    public void Configure(MiniGameData data)
    {
        this.data = data;
    }

    public void StartChallenge()
    {
        ongoing = true;
        BoxesDown = Stacks = Misses = 0;
        Ball.OnChallengeStarting();
        SpawnStack();
    }

    public bool ChallengeOngoing()
    {
        return ongoing;
    }

    public void EndChallenge()
    {
        ongoing = shotOngoing = false;
        ClearBoxes();
        Ball.SetUnityPhysics(false);
        Ball.OnChallengeEnded();
    }

    public void OnShotStart()
    {
        if (!ongoing)
            return;
        Ball.OnShotStarting();
        downBeforeShot = CountDown();
        shotOngoing = true;
    }

    // A shot that hits a box hands the ball to the engine's physics; it ends once the ball settles.
    void Update()
    {
        if (!shotOngoing)
            return;
        Rigidbody body = Ball.GetComponent<Rigidbody>();
        if (body == null || body.isKinematic || body.velocity.sqrMagnitude > settledSpeed * settledSpeed)
            return;
        shotOngoing = false;
        Ball.OnShotEnded();
    }

    BallPhysics Ball
    {
        get { return Manager<GameplayManager>.Get().GetStateData().ballPhysics; }
    }

    public void OnShotMiss()
    {
        if (!ongoing)
            return;
        ++Misses;
        if (data != null && data.useLifesLimit && data.lifesRemaining > 0)
            --data.lifesRemaining;
    }

    // Spawns a new stack once every box of the current one is down.
    public void CheckSpawnCondition()
    {
        if (!ongoing)
            return;
        int down = CountDown();
        BoxesDown += Mathf.Max(0, down - downBeforeShot);
        downBeforeShot = down;
        UIRoot.Instance.IngamePage.PlayerHits = BoxesDown;
        UIRoot.Instance.IngamePage.UpdateTexts();
        if (boxes.Count > 0 && down == boxes.Count)
            SpawnStack();
    }

    int CountDown()
    {
        int down = 0;
        foreach (MinigameBox box in boxes)
        {
            if (box == null || box.KnockedDown)
                ++down;
        }
        return down;
    }

    void ClearBoxes()
    {
        foreach (MinigameBox box in boxes)
        {
            if (box != null)
                Destroy(box.gameObject);
        }
        boxes.Clear();
    }

    void SpawnStack()
    {
        ClearBoxes();
        ++Stacks;
        downBeforeShot = 0;
        Vector3 origin = spawnPoint != null ? spawnPoint.position : transform.position;
        for (int row = 0; row < rows; ++row)
        {
            int count = rows - row;
            for (int i = 0; i < count; ++i)
            {
                MinigameBox box;
                if (boxPrefab != null)
                {
                    box = Instantiate(boxPrefab);
                }
                else
                {
                    var go = new GameObject("Box");
                    go.AddComponent<BoxCollider>().size = Vector3.one * boxSize;
                    go.AddComponent<Rigidbody>();
                    box = go.AddComponent<MinigameBox>();
                }
                box.gameObject.SetActive(true);
                box.isBase = row == 0;
                box.transform.SetParent(transform, true);
                box.transform.position = origin + new Vector3((i - (count - 1) * 0.5f) * boxSize, (row + 0.5f) * boxSize, 0f);
                boxes.Add(box);
            }
        }
    }
}
