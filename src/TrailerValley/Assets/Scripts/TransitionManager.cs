/*
 * Keeps the first instance alive across scene loads; any later copy destroys its own GameObject.
 */
using UnityEngine;

public class TransitionManager : MonoBehaviour
{
    public static TransitionManager instance;

    void Awake()
    {
        if (instance != null)
        {

            Destroy(gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject);
            instance = this;
        }
    }
}
