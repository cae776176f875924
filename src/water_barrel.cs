using UnityEngine;

/// <summary>
/// A barrel of water: drinking from it uses it up.
/// </summary>
public class water_barrel : MonoBehaviour
{
    public void Use()
    {
        Destroy(gameObject);
    }
}
