/*
 * Draws a row of level stars: a lower layer of slots and an upper layer of filled stars. Both are
 * found lazily from the children of starsParent. Show sets how many slots and filled stars appear,
 * with sprites chosen by tank class. ShowStar and HideStar manage one extra highlighted star,
 * whose index is kept in additionStar. Show leaves that star alone so the highlight survives a
 * redraw.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class TechnoInfoStars : MonoBehaviour
{
    [SerializeField]
    private Transform starsParent;
    [SerializeField]
    private Sprite whiteStar;
    [SerializeField]
    private Sprite blackStar;
    [SerializeField]
    private Sprite bronzeStar;
    [SerializeField]
    private Sprite silverStar;
    [SerializeField]
    private Sprite goldStar;

    /// <summary>
    /// Lower stars are Image children of starsParent; upper stars are the first Image child of each
    /// lower star that has one.
    /// </summary>
    private List<Image> downStars;
    private List<Image> upperStars;
    /// <summary>
    /// Index of the one highlighted star, or -1 when there is none.
    /// </summary>
    private int additionStar = -1;

    private void InitStars()
    {
        if (downStars == null)
        {
            downStars = new List<Image>();
            for (int i = 0; i < starsParent.childCount; i++)
            {
                Image starImage = starsParent.GetChild(i).gameObject.GetComponent<Image>();
                if (starImage != null)
                    downStars.Add(starImage);
            }
        }

        if (upperStars == null)
        {
            upperStars = new List<Image>();
            for (int i = 0; i < downStars.Count; i++)
            {
                if (downStars[i].transform.childCount < 1)
                    continue;

                Image starImage = downStars[i].transform.GetChild(0).gameObject.GetComponent<Image>();
                if (starImage != null)
                    upperStars.Add(starImage);
            }
        }
    }

    /// <summary>
    /// total lower stars are shown and active upper stars are filled. For example, Show(2, 5, 1)
    /// shows five bronze slots with the first two filled silver.
    /// </summary>
    public void Show(int active, int total, int tankClass)
    {
        InitStars();
        Sprite downSprite = GetDownSprite(tankClass);
        for (int i = 0; i < downStars.Count; i++)
        {
            downStars[i].gameObject.SetActive((i < total));
            downStars[i].sprite = downSprite;
        }

        Sprite upperSprite = GetUpperSprite(tankClass);
        for (int i = 0; i < upperStars.Count; i++)
        {
            // The highlighted star is skipped so Show does not overwrite its color or animation.
            if (additionStar == i)
                continue;

            upperStars[i].gameObject.SetActive((i < active));
            upperStars[i].sprite = upperSprite;
            Color color = upperStars[i].color;
            color.a = 1;
            upperStars[i].color = color;
            EnableAnimation(upperStars[i], false);
        }
    }

    /// <summary>
    /// Relies on Show having built the star lists. Out-of-range indices, including -1, are ignored.
    /// </summary>
    public void ShowStar(int index, Color color, bool wave = false)
    {
        if (index < 0 || index >= upperStars.Count)
            return;

        // A previous highlight stops animating but stays visible with its current look.
        if (additionStar >= 0 && additionStar != index)
            EnableAnimation(upperStars[additionStar], false);

        upperStars[index].sprite = whiteStar;
        upperStars[index].color = color;
        upperStars[index].gameObject.SetActive(true);
        if (wave)
            EnableAnimation(upperStars[index], true);
        additionStar = index;
    }

    public void ResetAdditionStar()
    {
        // Does nothing when there is no highlight, because HideStar ignores -1.
        HideStar(additionStar);
    }

    public void HideStar(int index)
    {
        if (index < 0 || index >= upperStars.Count)
            return;

        upperStars[index].gameObject.SetActive(false);
        EnableAnimation(upperStars[index], false);
        // The tracking is cleared even if index was not the highlighted star.
        additionStar = -1;
    }

    private void EnableAnimation(Image image, bool enable)
    {
        Animation animation = image.GetComponent<Animation>();
        if (animation != null)
            animation.enabled = enable;
    }

    /// <summary>
    /// Class 1 gives bronze slots and class 2 silver; any other value gives black.
    /// </summary>
    private Sprite GetDownSprite(int tankClass)
    {
        switch (tankClass)
        {
            case 1: return bronzeStar;
            case 2: return silverStar;
            default: return blackStar;
        }
    }

    /// <summary>
    /// The fill is one tier above the slot: silver on bronze, gold on silver, and bronze on black.
    /// </summary>
    private Sprite GetUpperSprite(int tankClass)
    {
        switch (tankClass)
        {
            case 1: return silverStar;
            case 2: return goldStar;
            default: return bronzeStar;
        }
    }
}
