/*
 * A serializable pair that links a player currency or resource type to its icon sprite.
 */
using System;
using UnityEngine;

namespace Stores
{
    [Serializable]
    public class MoneyIcon
    {
        public PlayerInfo.Param Type;
        public Sprite Icon;
    }
}
