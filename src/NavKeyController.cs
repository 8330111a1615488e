/*
 * Two chapter-jump buttons for a VirtualRevista: index 0 jumps forward and index 1 jumps back.
 * Edits to the page field recompute the current, next and previous chapter from the chapterPages
 * start pages and enable each button. A click sets the page field and loads the target start page.
 * In the demo it opens the buy box instead of a forward jump at or past the page limit. The nav
 * menu drops 100 units while the detailed view is enabled, and Update blocks navigation while
 * DetailedView is active.
 */
using UnityEngine;
using UnityEngine.UI;
using EduUtils.Interface.VirtualRevista;
using System;
using DG.Tweening;
using EduUtils.Interface.UI;

public class NavKeyController : MonoBehaviour
{
    public RectTransform[] navMenuItems;
    public GameObject DetailedView;
    /// <summary>
    /// Start page of each chapter, expected in ascending order; the search and both button checks
    /// rely on that.
    /// </summary>
    public int[] chapterPages;
    public VirtualRevista v_Revista;
    public Button[] chapterKeyButtons;
    public BuyBox buyBox;

    public int currentPageIndex;
    public int currentChapterIndex;
    public int nextChapterIndex;
    public int prevChapterIndex;
    public bool canNavigate = true;
    public bool hasChapters = true;

    void Start()
    {
        if (hasChapters)
        {
            foreach (Button ch_button in chapterKeyButtons)
            {
                // The foreach variable is fresh per iteration, so each listener passes its own
                // button.
                ch_button.onClick.AddListener(() => { openChapterPage(ch_button); });
            }
            // The back button starts disabled.
            chapterKeyButtons[1].interactable = false;

            v_Revista.pageNumberField.onValueChanged.AddListener(pageChanged);

            nextChapterIndex = 0;
            prevChapterIndex = 0;
        }

        v_Revista.DetailedViewEnabled += V_Revista_DetailedViewEnabled;
        // Called once with false so the menu items start at y 0.
        V_Revista_DetailedViewEnabled(false);
    }

    private void V_Revista_DetailedViewEnabled(bool enabled)
    {
        foreach (var item in navMenuItems)
        {
            item.DOKill();
            item.DOAnchorPosY(enabled ? -100f : 0f, 0.25f).SetEase(Ease.OutBack);
        }
    }

    private void pageChanged(string pageNr)
    {
        // Empty, negative or non-numeric page input is treated as page 0.
        if (!int.TryParse(pageNr, out int typedPage) || typedPage < 0)
            pageNr = "0";

        if (!hasChapters) return;

        currentPageIndex = int.Parse(pageNr);
        // Back is enabled after the first chapter's start page; next is enabled before the last
        // chapter's start page.
        chapterKeyButtons[1].interactable = canGoBack();
        chapterKeyButtons[0].interactable = canGoNext();

        // The current chapter is the first whose start page is at or after the current page, so a
        // page between two starts maps to the later chapter, which is then the next one to open.
        for (int i = 0; i < chapterPages.Length; i++)
        {
            if (chapterPages[i] >= currentPageIndex)
            {
                currentChapterIndex = i;
                break;
            }
        }

        if (currentChapterIndex < 0)
            currentChapterIndex = 0;

        // With chapterPages {1, 10, 20}: page 15 finds chapter 2 at 20, which is past the page, so
        // next is 2. Page 10 finds chapter 1 exactly, so next is 2.
        nextChapterIndex = chapterPages[currentChapterIndex] > currentPageIndex ? currentChapterIndex : currentChapterIndex + 1;

        // Past the last start page the search matches nothing and keeps the old chapter index;
        // prevChapterIndex instead steps up by one per change, capped at the last index.
        if (currentPageIndex > chapterPages[chapterPages.Length - 1])
        {
            if (prevChapterIndex < chapterPages.Length - 1)
                prevChapterIndex += 1;
        }
        else
            prevChapterIndex = currentChapterIndex == 0 ? currentChapterIndex : currentChapterIndex - 1;

        // Page 0 points both jumps at the first chapter.
        if (currentPageIndex == 0)
        {
            nextChapterIndex = 0;
            prevChapterIndex = 0;
        }
    }

    private bool canGoNext()
    {
        if (currentPageIndex < chapterPages[chapterPages.Length - 1])
            return true;

        return false;
    }

    private bool canGoBack()
    {
        if (currentPageIndex > chapterPages[0])
            return true;

        return false;
    }

    /// <summary>
    /// Clamps next to the last chapter. In the demo, a forward jump is refused with the buy box
    /// when the current page or the next chapter's start page is at or past maxPageToDisplayInDemo:
    /// a limit of 10 with the next start at 12 opens the box.
    /// </summary>
    private void openChapterPage(Button ch_button)
    {
        if (!canNavigate) return;

        // True only for button 0; this local hides the canGoNext method in the rest of this
        // method.
        bool canGoNext = Array.IndexOf(chapterKeyButtons, ch_button) == 0 ? true : false;

        if (nextChapterIndex > chapterPages.Length - 1)
            nextChapterIndex = chapterPages.Length - 1;

        if (canGoNext && !EduUtils.Interface.MainInterface.ownsGame)
        {
            int curPageNumber = int.Parse(v_Revista.pageNumberField.text);

            if (curPageNumber >= v_Revista.maxPageToDisplayInDemo || chapterPages[nextChapterIndex] >= v_Revista.maxPageToDisplayInDemo)
            {
                v_Revista.BlockPreview = true;

                buyBox.gameObject.SetActive(true);
                buyBox.codePanel.SetActive(false);
                buyBox.questionPanel.SetActive(true);
                return;
            }
            else
            {
                buyBox.gameObject.SetActive(false);
            }
        }

        if (prevChapterIndex < 0)
            prevChapterIndex = 0;

        // The page field is set before LoadPage, so PageChanged listeners read the new page; the
        // target is taken first, since setting the field recomputes the chapter indexes.
        int targetPage = chapterPages[canGoNext ? nextChapterIndex : prevChapterIndex];
        v_Revista.pageNumberField.text = targetPage.ToString();
        v_Revista.LoadPage(targetPage);
    }

    void Update()
    {
        // Re-evaluated every frame, which also locks the page field while the detailed view is
        // open.
        canNavigate = !DetailedView.activeSelf;
        v_Revista.pageNumberField.interactable = canNavigate;
    }
}
