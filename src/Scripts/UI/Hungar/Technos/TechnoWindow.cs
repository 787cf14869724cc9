/*
 * Screen that lists the technologies for the player's current tank, expands one entry at a time
 * and resolves timed technology deliveries. Show, and Update every half second, run CheckDelivery
 * and then RefreshListElements. CheckDelivery moves a finished pending delivery from
 * StaticData.TechnologyDelivery into StaticData.TechnologiesDelivered and removes duplicate pairs.
 * RefreshListElements then rebinds the child TechnoInfo rows. A row calls Refresh with a
 * technology type to expand that row and collapse the others. A static dictionary, shared by all
 * instances, maps each technology type to an int; every entry starts at -1 and is set back to -1
 * on Awake and OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Dordevel.UI;

public class TechnoWindow : AbstractScreen
{
    public TechnoEquipedPopup EquipedPopup;

    [SerializeField]
    private Transform technoInfoParent = null;

    /// <summary>
    /// Static and filled lazily, so values carry over between window instances until
    /// ResetShowedTechnologies sets them back to -1.
    /// </summary>
    private static Dictionary<Technology.Type, int> showedTechnologies;

    private TechnoInfo[] elements;

    private float updateTimer = 0f;

    private bool isActive = false;

    private void Awake()
    {
        ResetShowedTechnologies();
    }

    public override void Init()
    {
        // Init must run before Show or Update, because every refresh indexes this array. Without
        // the includeInactive flag, only components on active objects are collected, so the rows
        // must be active when Init runs.
        elements = technoInfoParent.GetComponentsInChildren<TechnoInfo>();

        base.Init();
    }

    public override void Show(object[] args = null)
    {
        // Deliveries are resolved first so the rows bound next reflect a delivery that has just
        // finished.
        CheckDelivery();
        RefreshListElements();
        RefreshEmpty();
        isActive = true;
        HungarCamera.MovePositionStatic(HungarCamera.CameraPositionType.Right);
        base.Show(args);
    }

    public static void CheckDelivery()
    {
        // Ticks from the synchronized clock are compared with the start ticks stored in
        // TechnologyDelivery.Value.
        long time = SynchronizedTime.Time.Ticks;
        if (StaticData.TechnologyDelivery != null)
        {
            // Key holds the technology index; SecondValue selects the per-tank level array in
            // StaticData.Technologies.
            int delieveryTechIndex = StaticData.TechnologyDelivery.Key;

            // If the stored level is already at or past the level count for the class of the
            // player's current tank, there is no next level, so the pending delivery is dropped
            // and not recorded.
            if (StaticData.Technologies[StaticData.TechnologyDelivery.SecondValue][delieveryTechIndex] >=
                TechnologiesList.Instance.Technologies[delieveryTechIndex].TankClass[TankParamsList.Instant.TankParams[StaticData.PlayerParams.TankID].Class].Levels.Length)
            {
                StaticData.TechnologyDelivery = null;
                return;
            }

            // The elapsed seconds since the start ticks are compared with DeliverySeconds of the
            // entry at the current level. For example, a level needing 60 seconds that started 61
            // seconds ago completes on this call.
            if (new TimeSpan(time - StaticData.TechnologyDelivery.Value).TotalSeconds >=
                TechnologiesList.Instance.Technologies[delieveryTechIndex].TankClass[TankParamsList.Instant.TankParams[StaticData.PlayerParams.TankID].Class].Levels[StaticData.Technologies[StaticData.TechnologyDelivery.SecondValue][delieveryTechIndex]].DeliverySeconds)
            {
                // A finished delivery is recorded as a (technology index, tank) pair and saved at
                // once; the level array itself is not raised here.
                StaticData.TechnologiesDelivered.Add(new ValuePair<int, int>(delieveryTechIndex, StaticData.TechnologyDelivery.SecondValue));
                StaticData.TechnologyDelivery = null;
                StaticData.Save();
            }
        }

        // Removes later duplicates of each (Key, Value) pair and keeps the first one. Decrementing
        // the inner index after RemoveAt makes the next step re-check the element that moved into
        // that slot.
        if (StaticData.TechnologiesDelivered.Count > 1)
        {
            for (int listDeiveredIndex = 0; listDeiveredIndex < StaticData.TechnologiesDelivered.Count - 1; listDeiveredIndex++)
            {
                for (int listDeiveredIndexSecond = listDeiveredIndex + 1;
                    listDeiveredIndexSecond < StaticData.TechnologiesDelivered.Count;
                    listDeiveredIndexSecond++)
                {
                    if (listDeiveredIndex == listDeiveredIndexSecond)
                    {
                        continue;
                    }

                    if (StaticData.TechnologiesDelivered[listDeiveredIndex].Key ==
                        StaticData.TechnologiesDelivered[listDeiveredIndexSecond].Key &&
                        StaticData.TechnologiesDelivered[listDeiveredIndex].Value ==
                        StaticData.TechnologiesDelivered[listDeiveredIndexSecond].Value)
                    {
                        StaticData.TechnologiesDelivered.RemoveAt(listDeiveredIndexSecond);
                        listDeiveredIndexSecond--;
                    }
                }
            }
        }
    }

    public void RefreshWarnings()
    {
    }

    /// <summary>
    /// Binds one row per entry of TechnologiesList, in that order, with the class of the player's
    /// current tank, then hides every leftover row. It indexes elements directly, so there must be
    /// at least as many rows as technologies.
    /// </summary>
    public void RefreshListElements()
    {
        int index = 0;
        for (int i = 0; i < TechnologiesList.Instance.Technologies.Length; i++)
        {
            elements[index].Show(TechnologiesList.Instance.Technologies[i], TankParamsList.GetTank(StaticData.PlayerParams.TankID).Class, this);
            index++;
        }

        while (index < elements.Length)
        {
            elements[index++].Hide();
        }
    }

    /// <summary>
    /// Collapses every active row, so the screen opens with nothing expanded.
    /// </summary>
    private void RefreshEmpty()
    {
        for (int i = 0; i < elements.Length; i++)
        {
            if (elements[i].IsActive)
            {
                elements[i].Expand(false);
            }
        }
    }

    /// <summary>
    /// Expands only the active rows whose TechnologyType matches and collapses the other active
    /// rows; inactive rows are left as they are.
    /// </summary>
    public void Refresh(Technology.Type technologyType)
    {
        for (int i = 0; i < elements.Length; i++)
        {
            if (elements[i].IsActive)
            {
                elements[i].Expand(elements[i].TechnologyType == technologyType);
            }
        }
    }

    /// <summary>
    /// Polls every half second instead of every frame. The timer resets to zero, so any time past
    /// 0.5 seconds is dropped.
    /// </summary>
    private void Update()
    {
        updateTimer += Time.deltaTime;
        if (updateTimer > 0.5f)
        {
            CheckDelivery();
            RefreshListElements();
            updateTimer = 0f;
        }
    }

    public override void Hide(Action onHideCallback)
    {
        HungarCamera.MovePositionStatic(HungarCamera.CameraPositionType.Center);
        isActive = false;
        base.Hide(onHideCallback);
    }

    /// <summary>
    /// On first use, builds the dictionary with -1 for the enum values 0..n-1 cast to the type. A
    /// type whose value falls outside that range is never added, and looking it up throws
    /// KeyNotFoundException.
    /// </summary>
    public static int GetShowedTechnology(Technology.Type type)
    {
        if (showedTechnologies == null)
        {
            showedTechnologies = new Dictionary<Technology.Type, int>();
            for (int i = 0; i < Enum.GetValues(typeof(Technology.Type)).Length; i++)
            {
                if (!showedTechnologies.ContainsKey((Technology.Type)i))
                {
                    showedTechnologies.Add((Technology.Type)i, -1);
                }
            }
        }
        return showedTechnologies[type];
    }

    /// <summary>
    /// Uses the same lazy setup as GetShowedTechnology; the indexer then adds the entry or
    /// overwrites it.
    /// </summary>
    public static void SetShowedTechnology(Technology.Type type, int value)
    {
        if (showedTechnologies == null)
        {
            showedTechnologies = new Dictionary<Technology.Type, int>();
            for (int i = 0; i < Enum.GetValues(typeof(Technology.Type)).Length; i++)
            {
                if (!showedTechnologies.ContainsKey((Technology.Type)i))
                {
                    showedTechnologies.Add((Technology.Type)i, -1);
                }
            }
        }
        showedTechnologies[type] = value;
    }

    /// <summary>
    /// Does nothing if the dictionary was never built. Otherwise it copies the keys to an array
    /// before reassigning each value to -1.
    /// </summary>
    private void ResetShowedTechnologies()
    {
        if (showedTechnologies == null)
        {
            return;
        }
        Technology.Type[] types = showedTechnologies.Keys.ToArray();
        for (int i = 0; i < types.Length; i++)
        {
            showedTechnologies[types[i]] = -1;
        }
    }

    private void OnDestroy()
    {
        ResetShowedTechnologies();
    }
}
