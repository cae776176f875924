using UnityEngine;

/// <summary>
/// Marks an ally of the player; TestBreed finds it.
/// </summary>
public class allyScript : MonoBehaviour
{
}
