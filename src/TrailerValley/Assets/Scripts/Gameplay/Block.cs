using UnityEngine;

// A block of the world, which a mission switches on.
public class Block : MonoBehaviour
{
}
