/*
 * Draws page dots for a paged slider. Build works out how many pages share one dot, fills the
 * inactive text mesh with one dot character per indicator, and places a separate active dot over
 * the current page's slot, which ChangePage then moves. Pages are 1-based, and every placement is
 * computed from the active dot's starting x.
 */
using UnityEngine;

public class CardSliderPageIndicator : MonoBehaviour
{
    public tk2dTextMesh activeDot;
    public tk2dTextMesh inactiveDots;

    private int maxPages = 100;
    private int numPages;
    private int currentPage;
    private int pagesPerIndicator = 1;

    /// <summary>
    /// Ensures the base x is captured only once, because after SetActiveDot has moved the dot its
    /// position is no longer the base.
    /// </summary>
    private bool activeDotOriginalXOffsetSet;
    private float activeDotOriginalXOffset;

    private int numberOfIndicators;

    private void SetActiveDot()
    {
        // Example: 30 pages with maxPages 24 give 2 pages per dot and 15 dots, and page 5 maps to
        // dot ceil(5/2) = 3.
        int activeIndex = Mathf.CeilToInt(currentPage / (float)pagesPerIndicator);
        // This is half the row width, so the dots are centred on the original x. For example, 15
        // dots give 7 spacings, and 4 dots give 1 spacing (integer division) plus a half, which
        // places them at -1.5, -0.5, 0.5 and 1.5 spacings.
        float currentIndicatorOffset = ((numberOfIndicators - 1) / 2 * ConfigManager.Config.PAGE_DOT_INDICATOR_SPACING) + (numberOfIndicators % 2 == 0 ? ConfigManager.Config.PAGE_DOT_INDICATOR_SPACING / 2 : 0);
        float offset = activeDotOriginalXOffset - currentIndicatorOffset + (activeIndex - 1) * ConfigManager.Config.PAGE_DOT_INDICATOR_SPACING;
        activeDot.transform.localPosition = new Vector3(offset, activeDot.transform.localPosition.y, activeDot.transform.localPosition.z);
        string text = string.Empty;
        if (numberOfIndicators > 1)
        {
            text = ConfigManager.Config.PAGE_DOT_INDICATOR_CHARACTER;
        }
        tk2dTextMeshUtils.SetText(activeDot, text);
    }

    public void Awake()
    {
        if (!activeDotOriginalXOffsetSet)
        {
            activeDotOriginalXOffset = activeDot.transform.localPosition.x;
            activeDotOriginalXOffsetSet = true;
        }
    }

    public int CurrentPage()
    {
        return currentPage;
    }

    public bool AtMinPage()
    {
        return currentPage == 1;
    }

    public bool AtMaxPage()
    {
        return currentPage == numPages;
    }

    public void Build(int numPages, int startPage, int maxPages = 24)
    {
        // Also captured here so that a Build running before Awake still has the base position.
        if (!activeDotOriginalXOffsetSet)
        {
            activeDotOriginalXOffset = activeDot.transform.localPosition.x;
            activeDotOriginalXOffsetSet = true;
        }
        this.maxPages = maxPages;
        this.numPages = numPages;
        this.currentPage = startPage;
        
        pagesPerIndicator = Mathf.CeilToInt((float)this.numPages / this.maxPages);
        numberOfIndicators = Mathf.CeilToInt((float)this.numPages / this.pagesPerIndicator);
        var indicatorText = string.Empty;
        if (numberOfIndicators > 1)
        {
            for (var i = 0; i < numberOfIndicators; i++)
            {
                indicatorText += ConfigManager.Config.PAGE_DOT_INDICATOR_CHARACTER;
            }
        }
        tk2dTextMeshUtils.SetText(inactiveDots, indicatorText);
        SetActiveDot();
    }

    public void ChangePage(int pageDelta)
    {
        if (pageDelta != 0)
        {
            // Example: page 3 with delta -5 lands on page 1. The dot moves only when the page
            // actually changes.
            var newPage = Mathf.Clamp(currentPage + pageDelta, 1, numPages);
            if (currentPage != newPage)
            {
                currentPage = newPage;
                SetActiveDot();
            }
        }
    }
}
