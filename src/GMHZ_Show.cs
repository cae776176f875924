using UnityEngine;

/// <summary>
/// Shows the GMHZ panel on demand and, while show_on_timer is set, again every interval seconds.
/// </summary>
public class GMHZ_Show : MonoBehaviour
{
    public static GMHZ_Show Instance;
    public GameObject panel;
    public bool show_on_timer;
    public float interval = 60;
    float t;

    private void Awake()
    {
        Instance = this;
    }

    private void Update()
    {
        if (show_on_timer)
        {
            t += Time.deltaTime;
            if (t > interval)
            {
                t = 0;
                ShowNow();
            }
        }
    }

    public void ShowNow()
    {
        panel.SetActive(true);
    }
}
