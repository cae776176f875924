/*
 * Draws a minimap of the animals cached in PlayerController. Each frame it turns the radar with
 * the player's yaw, hides every blip, then colours and places blip gr[i] for animal i.
 */
using UnityEngine;
using UnityEngine.UI;

public class Radar : MonoBehaviour
{
    private const float MAXR = 150;
    public GameObject[] gr;
    Transform pltr;
    PlayerController plc;
    Color calpha;

    private void Awake()
    {
        calpha = new Color(1, 1, 1, 0);
        pltr = GameObject.Find("Player").transform;
        plc = GameObject.Find("GameManager").GetComponent<PlayerController>();
    }

    private void Update()
    {
        yaw = pltr.rotation.eulerAngles.y;
        // The player's y rotation becomes the UI z rotation, so the map turns with the player.
        transform.rotation = Quaternion.Euler(0, 0, yaw);

        for (int i = 0; i < gr.Length; i++)
        {
            gr[i].GetComponent<Image>().color = calpha;
        }

        for (int i = 0; i < plc.animals.Length; i++)
        {

            if (plc.animals[i] != null)
                if (i < plc.animals.Length)
                {
                    Vector3 d = (plc.animals[i].transform.position - pltr.position);

                    // Compares squared distance, so no square root is taken; 4950 is about 70.4
                    // units. Aggressive Bots show red, other Bots yellow, and animals without a
                    // Bot component green.
                    if (d.sqrMagnitude < 4950f)
                    {
                        if (plc.animals[i].GetComponent<Bot>() != null)
                        {
                            if (plc.animals[i].GetComponent<Bot>().Agressive)
                            {
                                gr[i].GetComponent<Image>().color = Color.red;
                            }
                            else
                            {
                                gr[i].GetComponent<Image>().color = Color.yellow;
                            }

                        }
                        else
                        {
                            gr[i].GetComponent<Image>().color = Color.green;
                        }
                    }
                    else
                    {
                        gr[i].GetComponent<Image>().color = calpha;
                    }
                    // The world x and z offsets become the blip's local x and y unscaled, so one
                    // world unit equals one local UI unit.
                    gr[i].transform.localPosition = new Vector3(d.x, d.z, 0);
                }
        }
    }

    float x, y, yaw;
}
