/*
 * Marks a scene object with its side, friend or enemy, and whether it is the current player.
 */
using UnityEngine;

public class DestroybleObject : MonoBehaviour
{
    public enum Faction
    {
        Friend,
        Enemy
    }

    public enum ObjectType
    {
        Other,
        CurrentPlayer
    }

    public Faction faction;
    public ObjectType Type;
}
