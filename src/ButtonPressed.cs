using UnityEngine;

/// <summary>
/// Controller of the last pressed battle button; GameOnLevel keeps a field of it that nothing reads.
/// </summary>
public class ButtonPressed : MonoBehaviour
{
}
