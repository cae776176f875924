using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A flash over the screen: StartFade turns its Image on at full alpha, then it fades out at speed
/// alpha per second.
/// </summary>
public class FadeRed : MonoBehaviour
{
    public float speed = 1;
    Image image;

    private void Awake()
    {
        image = GetComponent<Image>();
    }

    public void StartFade()
    {
        image.enabled = true;
        image.color = new Color(image.color.r, image.color.g, image.color.b, 1);
    }

    private void Update()
    {
        var c = image.color;
        image.color = new Color(c.r, c.g, c.b, Mathf.Clamp(c.a - speed * Time.deltaTime, 0, 1));
    }
}
