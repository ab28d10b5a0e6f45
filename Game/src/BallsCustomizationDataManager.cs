using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the ball the player and the opponent have equipped and gives their ball objects the look
/// of that ball.
/// </summary>
public class BallsCustomizationDataManager : Manager<BallsCustomizationDataManager>
{
    public List<Renderer> playerBallRenderers = new List<Renderer>();
    public List<Renderer> opponentBallRenderers = new List<Renderer>();

    private int playerEquippedBall = -1;
    private int opponentEquippedBall = -1;

    public int GetPlayerEquippedBall()
    {
        return playerEquippedBall;
    }

    public int GetOpponentEquippedBall()
    {
        return opponentEquippedBall;
    }

    /// <summary>
    /// False for a ball the balls manager does not know; the equipped ball then stays as it was.
    /// </summary>
    public bool EquipPlayerBall(int ballId)
    {
        if (!ApplyLook(ballId, playerBallRenderers))
        {
            return false;
        }
        playerEquippedBall = ballId;
        return true;
    }

    public bool EquipOpponentBall(int ballId)
    {
        if (!ApplyLook(ballId, opponentBallRenderers))
        {
            return false;
        }
        opponentEquippedBall = ballId;
        return true;
    }

    /// <summary>
    /// The ball's look, found by the ball's tag; null while its bundle is not loaded.
    /// </summary>
    public BallCustomizationModelSO GetBallLook(int ballId)
    {
        if (Manager<BallsManager>.Get() == null || Manager<CharacterCustomizationManager>.Get() == null)
        {
            return null;
        }
        BallJsonData ballData = Manager<BallsManager>.Get().GetBallJsonData(ballId);
        if (ballData == null)
        {
            return null;
        }
        return Manager<CharacterCustomizationManager>.Get().getBallCustomizationModel(ballData.TagToLower());
    }

    private bool ApplyLook(int ballId, List<Renderer> renderers)
    {
        if (Manager<BallsManager>.Get() == null || Manager<BallsManager>.Get().GetBallJsonData(ballId) == null)
        {
            return false;
        }
        BallCustomizationModelSO look = GetBallLook(ballId);
        if (look == null)
        {
            return true;
        }
        for (int i = 0; i < renderers.Count; i++)
        {
            if (renderers[i] == null)
            {
                continue;
            }
            if (look.material != null)
            {
                renderers[i].sharedMaterial = look.material;
            }
            if (look.mainTexture != null && renderers[i].material != null)
            {
                renderers[i].material.mainTexture = look.mainTexture;
            }
            if (look.mesh != null)
            {
                MeshFilter meshFilter = renderers[i].GetComponent<MeshFilter>();
                if (meshFilter != null)
                {
                    meshFilter.sharedMesh = look.mesh;
                }
            }
        }
        return true;
    }
}
