/*
 * Builds a paged level-select screen in which a horizontally scrolling tk2d page area shows many
 * pages of 20 level buttons, while only two page objects ever exist. Init gets an
 * ILevelsViewControllerHandler from the same GameObject and sizes the scroll area. It then creates
 * the two pages and their buttons, wires the previous and next buttons and the optional page text
 * and dots, and lays the pages out. On each scroll, OnScroll works out which two page indices
 * straddle the view and moves any page object whose index is no longer needed to a missing one, so
 * the two pages leapfrog along the content. Page indices are zero-based in positions and in
 * usedPages but one-based in each binding's Path, which the button callbacks parse back into a
 * level number.
 */
using System;
using System.Collections.Generic;
using Assets.TK2DEasyBinding.Bindings;
using UnityEngine;
using System.Linq;
using DG.Tweening;
using Gamelogic.Extensions;
using Assets.MeldeFen.Common.Utils;

/// <summary>
/// Data for one level button: the click callback, its label and a lock flag; Init fills only
/// OnClick and Text.
/// </summary>
public class LevelItemView
{
    public Action<tk2dOnClickBinding> OnClick;
    public string Text;
    public bool IsLocked;
}

public class LevelsViewController : Singleton<LevelsViewController>
{
    public tk2dUIPageScrollableArea scrollableArea;
    public GameObject contentContainer;
    public GameObject pagePrefab;
    public tk2dSprite hollowDotPrefab;

    /// <summary>
    /// Number of pages given to the scroll area in Init; each page holds 20 levels.
    /// </summary>
    public int TotalPages = 1;

    /// <summary>
    /// The two reusable page objects, created once in Init; UpdateView, UpdatePages and OnScroll
    /// index them as 0 and 1.
    /// </summary>
    private readonly List<GameObject> pages = new List<GameObject>();
    /// <summary>
    /// Maps each placed page object to the zero-based page index it shows; OnScroll moves objects
    /// between this map and freePages.
    /// </summary>
    private readonly Dictionary<GameObject, int> usedPages = new Dictionary<GameObject, int>();
    private readonly HashSet<GameObject> freePages = new HashSet<GameObject>();
    /// <summary>
    /// Scratch list refilled on each OnScroll with the two page indices that should be shown.
    /// </summary>
    private readonly List<int> newPageNumbers = new List<int>();
    /// <summary>
    /// Zero-based page nearest the view centre; Init also passes it to SetTotalPages as the
    /// starting page.
    /// </summary>
    [NonSerialized]
    public int currentPageCenter;
    [NonSerialized]
    public tk2dUIItem nextButton;
    [NonSerialized]
    public tk2dUIItem prevButton;
    [NonSerialized]
    private Transform[] dots;
    [NonSerialized]
    private tk2dTextMesh pageText;
    [NonSerialized]
    private GameObject activeDot;

    private ILevelsViewControllerHandler handler;

    /// <summary>
    /// Width of one page, which is both the scroll step and the spacing between pages. Screens up
    /// to 1080 wide use 1080; wider ones scale 1920 by the aspect ratio in integer math, so
    /// 2400x1080 gives 1920*2400/1080 = 4266.
    /// </summary>
    public static int LevelsViewPageWidth
    {
        get
        {
            if (Screen.width <= 1080)
                return 1080;
            else
                return (1920 * Screen.width / Screen.height);
        }
    }

    public bool initOnStart = true;

    private void Start()
    {
        if (initOnStart)
            Init();
    }

    public void Init()
    {
        handler = GetComponent<ILevelsViewControllerHandler>();
        // The handler must sit on the same GameObject and is initialised first, because the page
        // setup below calls into it.
        handler.Init();

        // The dots don't exist yet at this point, so the active-dot step inside SetTotalPages only
        // refreshes the page text here.
        SetTotalPages(TotalPages, currentPageCenter);
        scrollableArea.OnScroll += OnScroll;

        // Only two page objects are ever created; OnScroll recycles them across all pages.
        for (var i = 0; i < 2; i++)
        {
            var page = Instantiate(pagePrefab);
            pages.Add(page);
            var binding = page.GetComponentInChildren<tk2dItemsBinding>();
            // Path holds the one-based page number; SetUpPage rewrites it whenever the page is
            // moved.
            binding.Path = (i + 1).ToString();
            handler.SetUpLastPage(binding);
            handler.SetUpLocks(page, binding);
            for (var k = 0; k < 20; k++)
            {
                var slot = k;
                // Each page gets 20 buttons labelled 1 to 20; slot is copied so that each closure
                // keeps its own index.
                binding.InsertItem(binding.ItemBindings.Count, new LevelItemView()
                {
                    OnClick = (onClickBinding) =>
                    {
                        // Path is read at click time, so a recycled page reports the page it shows
                        // now; Path "2" with slot 4 gives level (2-1)*20+4+1 = 25.
                        var pageNumber = int.Parse(binding.Path);
                        var levelNumber = (pageNumber - 1) * 20 + slot + 1;
                        var levelInPackIsOpen = handler.IsLevelOpen(pageNumber, slot + 1);
                        if (!Application.isEditor && !levelInPackIsOpen) // for debugging open all levels
                            return;
                        handler.OpenLevel(levelNumber);
                        onClickBinding.gameObject.GetComponent<tk2dUIItem>().enabled = false;
                    },

                    Text = (slot + 1).ToString(),
                });
            }
        }

        // The scene needs children named PrevButton and NextButton; PageText is optional, and
        // ActiveDot and Dots are looked up only when hollowDotPrefab is set.
        prevButton = transform.Find("PrevButton").GetComponent<tk2dUIItem>();
        nextButton = transform.Find("NextButton").GetComponent<tk2dUIItem>();

        prevButton.OnClick += PrevPage;
        nextButton.OnClick += NextPage;

        var pageTransform = transform.Find("PageText");
        if (pageTransform)
            pageText = pageTransform.GetComponent<tk2dTextMesh>();

        if (hollowDotPrefab != null)
        {
            activeDot = transform.Find("ActiveDot").gameObject;
            var dotsParent = transform.Find("Dots");
            var dotsWidth = 100;
            // One dot per page, 100 units apart, centred on the Dots parent.
            dots = DrawDots(scrollableArea.totalPages, hollowDotPrefab.transform, dotsParent, dotsWidth, 0);
        }

        // UpdateView adds both pages to usedPages with Dictionary.Add, so it can run only once
        // while those keys are present.
        UpdateView();
        handler.UpdateTitle(this, 0, currentPageCenter);
        // Passing 0 as the previous page makes the dot snap when the start page is 0 and tween
        // otherwise.
        UpdateActiveDot(0, currentPageCenter);
        UpdatePages();
    }

    /// <summary>
    /// Makes the content exactly number page widths long and jumps to currentPage without
    /// animating; 5 pages at width 1080 give a content length of 5400.
    /// </summary>
    public void SetTotalPages(int number, int currentPage)
    {
        scrollableArea.totalPages = number;
        var visibleLength = LevelsViewPageWidth;
        scrollableArea.VisibleAreaLength = visibleLength;
        scrollableArea.ContentLength = visibleLength * scrollableArea.totalPages;
        scrollableArea.SetPageWithoutScroll(currentPage);
        UpdateActiveDot(0, currentPage);
    }

    /// <summary>
    /// Writes a one-based label such as "3/5", then places the active dot over the dot of
    /// currentPageCenter, shifted 0.1 toward negative z. It snaps when prevPage equals curPage and
    /// otherwise tweens there over 0.1 seconds with DOTween.
    /// </summary>
    void UpdateActiveDot(int prevPage, int curPage)
    {
        if (pageText)
        {
            pageText.text = (curPage + 1) + "/" + scrollableArea.totalPages;
        }

        if (dots != null)
        {
            if (currentPageCenter < dots.Length)
            {
                var pos = dots[currentPageCenter].position;
                pos.z -= 0.1f;
                if (prevPage == curPage)
                {
                    activeDot.transform.position = pos;
                }
                else
                {
                    activeDot.transform.DOMove(pos, 0.1f);
                }
            }
        }
    }

    /// <summary>
    /// Asks the handler to refresh both page objects, and does nothing before Init has created
    /// them.
    /// </summary>
    public void UpdatePages()
    {
        if (pages.IsEmpty())
        {
            return;
        }
        for (var i = 0; i < 2; i++)
        {
            handler.UpdatePage(pages[i]);
        }
    }

    /// <summary>
    /// Lays amount dots in a row, width apart and centred on x = 0 of dotParent; amount 5 with
    /// width 100 gives x = -200, -100, 0, 100, 200.
    /// </summary>
    public static Transform[] DrawDots(int amount, Transform dotPrefab, Transform dotParent, int width, float z = 0)
    {
        var dotList = new Transform[amount];
        for (int i = 0; i < amount; ++i)
        {
            Transform dot = GLMonoBehaviour.Instantiate<Transform>(dotPrefab);
            dot.transform.parent = dotParent;
            dotList[i] = dot.transform;
            dot.transform.localPosition = new Vector3(i * width - (amount * width / 2) + width / 2, 0, 0);
        }
        return dotList;
    }

    /// <summary>
    /// Puts the two pages on the page under the view's left edge and the one after it, and records
    /// both in usedPages.
    /// </summary>
    private void UpdateView()
    {
        // The content container moves left as the view scrolls right, so its negated x is the
        // scroll offset.
        var localPositionX = -scrollableArea.contentContainer.transform.localPosition.x;
        var pageNumber = (int)(localPositionX / LevelsViewPageWidth);
        for (var i = 0; i < 2; i++)
        {
            var page = pages[i];
            var currentNumber = pageNumber + i;
            page.transform.parent = contentContainer.transform;

            SetUpPage(page, currentNumber);

            usedPages.Add(page, currentNumber);
        }
    }

    private void OnScroll(tk2dUIPageScrollableArea tk2dUiScrollableArea)
    {
        tk2dUIManager.Instance.OverrideClearAllChildrenPresses(scrollableArea.backgroundUIItem);
        var localPositionX = -scrollableArea.contentContainer.transform.localPosition.x;

        var prevPage = currentPageCenter;
        // The centre page is rounded to the nearest page, while pageNumber is truncated; width
        // 1080 with offset 600 gives centre 1 and pageNumber 0.
        currentPageCenter = (int)((localPositionX + LevelsViewPageWidth / 2f) / LevelsViewPageWidth);
        var pageNumber = (int)(localPositionX / LevelsViewPageWidth);
        if (prevPage != currentPageCenter)
        {
            handler.UpdateTitle(this, prevPage, currentPageCenter);
            UpdateActiveDot(prevPage, currentPageCenter);
        }
        // Offset past the left edge of pageNumber; a positive value means the next page is
        // entering the view.
        var currentPosX = localPositionX - pageNumber * LevelsViewPageWidth;
        newPageNumbers.Clear();
        // The first and last pages take their only neighbour; pages in between take the neighbour
        // on the side the view leans toward.
        if (pageNumber == 0)
        {
            newPageNumbers.Add(pageNumber);
            newPageNumbers.Add(pageNumber + 1);
        }
        else if (pageNumber == scrollableArea.totalPages - 1)
        {
            newPageNumbers.Add(pageNumber);
            newPageNumbers.Add(pageNumber - 1);
        }
        else
        {
            newPageNumbers.Add(pageNumber);
            newPageNumbers.Add(currentPosX > 0 ? pageNumber + 1 : pageNumber - 1);
        }
        // First pass frees every page object whose index is no longer wanted.
        for (var i = 0; i < 2; i++)
        {
            var usedPageNumber = usedPages[pages[i]];
            if (!newPageNumbers.Contains(usedPageNumber))
            {
                usedPages.Remove(pages[i]);
                freePages.Add(pages[i]);
            }
        }
        // Second pass gives free objects to wanted indices that no page shows yet. Pages on 0 and
        // 1 with offset 1200 at width 1080 want {1, 2}, so the object on 0 is freed and moved to
        // 2.
        for (var i = 0; i < 2; i++)
        {
            var newPageNumber = newPageNumbers[i];
            if (usedPages.ContainsValue(newPageNumber))
            {
                continue;
            }
            var page = freePages.ToList()[0];
            freePages.Remove(page);
            usedPages.Add(page, newPageNumber);
            SetUpPage(page, newPageNumber);
        }
    }

    private void SetUpPage(GameObject page, int number)
    {
        // Page n sits n page widths along the content plus 40, at a fixed y of 680.
        page.transform.localPosition = new Vector3(40 + number * LevelsViewPageWidth, 680);
        var binding = page.GetComponentInChildren<tk2dItemsBinding>(true);
        binding.Path = (number + 1).ToString();
        handler.UpdatePage(page);
    }

    /// <summary>
    /// Rounds the scroll offset to the nearest page and scrolls to the next one, clamped to the
    /// last page.
    /// </summary>
    public void NextPage()
    {
        var localPositionX = -scrollableArea.contentContainer.transform.localPosition.x;
        var pos = (int)((localPositionX + LevelsViewPageWidth / 2f) / LevelsViewPageWidth);
        scrollableArea.SetPage(Mathf.Clamp(pos + 1, 0, scrollableArea.totalPages - 1));
    }

    /// <summary>
    /// Rounds the scroll offset to the nearest page and scrolls to the previous one, clamped to
    /// page 0.
    /// </summary>
    public void PrevPage()
    {
        var localPositionX = -scrollableArea.contentContainer.transform.localPosition.x;
        var pos = (int)((localPositionX + LevelsViewPageWidth / 2f) / LevelsViewPageWidth);
        scrollableArea.SetPage(Mathf.Clamp(pos - 1, 0, scrollableArea.totalPages - 1));
    }
}
