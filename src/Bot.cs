using UnityEngine;

public enum NPCType
{
    Deer,
    Fox,
    Bear,
    Horse,
    Wolf,
    Rabbit,
    Pig,
    Cow
}

/// <summary>
/// An animal of the world. When the player's attacks take its Health to 0 or below it dies once:
/// it is counted for the missions and "FOOD" joins its name, so that it can be eaten.
/// </summary>
public class Bot : MonoBehaviour
{
    public int Health;
    public bool Agressive;
    public NPCType type;
    bool dead;

    public void GetHit()
    {
        Agressive = true;
    }

    private void Update()
    {
        if (Health <= 0 && !dead)
        {
            dead = true;
            name += "FOOD";
            PlayerController.Instance.IncrementKilledBots(type);
        }
    }
}
