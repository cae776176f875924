using UnityEngine;

/// <summary>
/// Sits on the player. zones and special_names hold one entry a level: the mission zone and the
/// name of the level's quest objects. correct_zone holds while the player is inside the zone of
/// the current level.
/// </summary>
public class TaskAuxScript : MonoBehaviour
{
    public string[] special_names;
    public GameObject[] zones;
    public bool correct_zone;
    int mission;

    public void SetMission(int level)
    {
        mission = level;
        for (int i = 0; i < zones.Length; i++)
        {
            zones[i].SetActive(i == level);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject == zones[mission])
        {
            correct_zone = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject == zones[mission])
        {
            correct_zone = false;
        }
    }
}
