using UnityEngine;

/// <summary>
/// The mission panel of the scene; no script reads a member of it.
/// </summary>
public class MissionBox : MonoBehaviour
{
}
