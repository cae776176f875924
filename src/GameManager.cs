using UnityEngine;

/// <summary>
/// Holds the player's progress and the state of play, and reads the joystick each frame.
/// PlayerController sits on the same GameObject and loads the progress from Awake.
/// </summary>
public class GameManager : MonoBehaviour
{
    public enum GameState
    {
        GAME,
        WIN,
        LOSE
    }

    public static GameManager Instance;
    public PlayerInfo playerInfo = new PlayerInfo();
    public GameState gameState;
    public Vector2 JoyPos;

    private void Awake()
    {
        Instance = this;
    }

    private void Update()
    {
        JoyPos = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
    }

    #region
    /// <summary>
    /// Each PlayerInfo field is kept in PlayerPrefs under its own name; a field never saved keeps
    /// its current value.
    /// </summary>
    public void LoadPlayerData()
    {
        foreach (var field in typeof(PlayerInfo).GetFields())
        {
            field.SetValue(playerInfo, PlayerPrefs.GetInt(field.Name, (int)field.GetValue(playerInfo)));
        }
    }

    public void Win()
    {
        EndGame(GameState.WIN);
    }

    public void Lose()
    {
        EndGame(GameState.LOSE);
    }

    void EndGame(GameState state)
    {
        gameState = state;
        foreach (var field in typeof(PlayerInfo).GetFields())
        {
            PlayerPrefs.SetInt(field.Name, (int)field.GetValue(playerInfo));
        }
    }
    #endregion
}

[System.Serializable]
public class PlayerInfo
{
    public int XP, PLEVEL, LevelCurrent, GameMode, allyAmount, childAmount, PENERGY;
}
