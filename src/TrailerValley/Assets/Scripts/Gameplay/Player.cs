/*
 * The truck, holding its hooked trailer; UnhookTrailer only clears that reference.
 */
using UnityEngine;

// The player's truck.
public class Player : MonoBehaviour
{
    public Trailer hookedTrailer;

    public void UnhookTrailer()
    {
        hookedTrailer = null;
    }
}
