/*
 * Lays out the active child elements top to bottom within the group's RectTransform height.
 * RefreshLayout first shrinks every element by the same amount, each clamped between its MinHeight
 * and MaxHeight, until all fit with minSpacing gaps. It then widens the gap step by step while
 * everything still fits, and finally sets each element's height and anchored y position.
 */
using System.Collections.Generic;
using UnityEngine;

public class UICustomVerticalGroup : MonoBehaviour
{
    [SerializeField]
    List<UICustomVerticalGroupElement> elements;
    [SerializeField]
    RectTransform groupRectTransform;

    [SerializeField]
    float minSpacing = 10;
    [SerializeField]
    float decreasingStep = 10;
    [SerializeField]
    float spacingIncreaseStep = 5;

    float groupHeight;

    public bool useFinalSpacing;

    void Start()
    {
        groupHeight = groupRectTransform.rect.height;
    }

    /// <summary>
    /// Recalculate the layout of the elements
    /// </summary>
    public void RefreshLayout()
    {
        groupHeight = groupRectTransform.rect.height;

        float calculatedHeight=0;
        int elementsCount = 0;

        // The shrink amount grows by decreasingStep from 0; the loop also stops once it exceeds
        // the group height, even if the heights still do not fit.
        float decreasingCount = -decreasingStep;
        do
        {
            decreasingCount += decreasingStep;

            calculatedHeight = 0;
            elementsCount = 0;
            foreach(UICustomVerticalGroupElement e in elements)
            {
                if(e.gameObject.activeInHierarchy)
                {
                    calculatedHeight += Mathf.Clamp(e.MaxHeight - decreasingCount,e.MinHeight,e.MaxHeight);
                    elementsCount++;
                }
            }

            if(decreasingCount > groupHeight)
            {
                break;
            }
        }
        while(!Validate(calculatedHeight, elementsCount+1, minSpacing));

        // Spacing rises from minSpacing until Validate fails and is then stepped back once. For a
        // 300-high group, two 120-high elements, step 5 and no final spacing, 25 fits (240 + 2 *
        // 25 = 290) and 30 does not, so 25 is used. If minSpacing itself does not fit, the result
        // is one step below it.
        float spacing = minSpacing - spacingIncreaseStep;
        do
        {
            spacing += spacingIncreaseStep;
        }
        while(Validate(calculatedHeight, elementsCount+1, spacing));
        spacing = spacing - spacingIncreaseStep;


        float yPos = 0;
        // Starting at -spacing leaves a gap above the first element; each following element sits
        // height + spacing lower.
        yPos = -spacing;
        
        foreach(UICustomVerticalGroupElement e in elements)
        {
            if(e.gameObject.activeInHierarchy)
            {
                float height = Mathf.Clamp(e.MaxHeight - decreasingCount, e.MinHeight, e.MaxHeight);
                e.Rt.sizeDelta = new Vector2(e.Rt.sizeDelta.x, height);
                e.Rt.anchoredPosition = new Vector2(e.Rt.anchoredPosition.x,yPos);

                yPos -= height + spacing;
            }
        }
    }


    /// <summary>
    /// Check if new calculated height is acceptable to be used
    /// </summary>
    bool Validate(float calculatedHeight, int elementsCount, float spacing)
    {
        // elementsCount arrives as active elements plus one, so without useFinalSpacing there is
        // one gap per element (above each), and with it one more below the last. The comparison is
        // strict.
        if (useFinalSpacing)
        {
            return calculatedHeight + spacing * elementsCount < groupHeight;
        }
        else
        {
            return calculatedHeight + spacing * (elementsCount - 1) < groupHeight;
        }
    }
}
