/*
 * Behaviour with no members; MissionManager holds one as christmasMission.
 */
using UnityEngine;

public class ChristmasMission : MonoBehaviour
{
}
