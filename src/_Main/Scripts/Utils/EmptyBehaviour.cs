/*
 * A MonoBehaviour with no members, usable as a plain component.
 */
using UnityEngine;

public class EmptyBehaviour : MonoBehaviour
{
}
