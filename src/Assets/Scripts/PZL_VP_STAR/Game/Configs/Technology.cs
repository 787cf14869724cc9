/*
 * Serializable data for one upgrade line: its type and display data, plus, for each tank class, an
 * array of levels, each with a price, delivery time, stat changes and requirement.
 */
using System;
using UnityEngine;

[Serializable]
public class Technology
{
    [Serializable]
    public class TechnologyLevel
    {
        public int DeliverySeconds;
        public int Price;
        public TankStat[] TankStats;
        public RequirementType Requirement;
    }

    [Serializable]
    public class TankClassTechnologies
    {
        public TechnologyLevel[] Levels;
    }

    public enum Type
    {
        Armor,
        Gun,
        Engine,
        Tower,
        Track
    }
    public string Name;
    public int ID;
    public Type TechnoType;
    public string Description;
    public Sprite SmallIcon;
    public Sprite BigIcon;
    public TankClassTechnologies[] TankClass;
}
