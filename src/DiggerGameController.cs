/*
 * Runs an endless descent down a two-column hex grid. Build stacks GRID_HEIGHT grid parts, offsets
 * the grid by SHIFT and places the cat. Update turns a left or right press into a move: a press
 * toward the cat's own column moves it straight down, and a press toward the other column steps
 * diagonally. Each move raises targetPos and checks the cat's new cell, where a plain item adds to
 * the score and one with a MapEntity ends the game. On frames without a move the grid eases toward
 * targetPos, and OnScroll sends parts that passed y 1200 to the bottom and fills their row from
 * the current pattern.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Grid;
using Assets.Scripts.Utils;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using Gamelogic.Extensions;
using PathologicalGames;
using UnityEngine;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using Assets.Scripts.View;
using Assets.Scripts.View.Attribute;

public class DiggerGameController : MonoBehaviour
{
    /// <summary>
    /// Spawned items keyed by grid point, all parented to grid so they scroll with it.
    /// </summary>
    public Dictionary<FlatHexPoint, Transform> testItems = new Dictionary<FlatHexPoint, Transform>();
    
    public AudioClip shotAudioClip;
    public AudioClip WooshAudioClip;
    public AudioClip PopAudioClip;

    public Transform grid;
    public Transform cat;
    
    public tk2dTextMesh counter;
    public int counterValue = 0;
    
    /// <summary>
    /// Grid position that Update eases toward; each move adds to its y, so the grid rises and the
    /// cat appears to sink.
    /// </summary>
    private Vector3 targetPos;
    
    /// <summary>
    /// Number of parts Build lays out, and the number of hex heights a recycled part drops so it
    /// lands below the others.
    /// </summary>
    const int GRID_HEIGHT = 10;

    /// <summary>
    /// Build starts the grid at y -SHIFT and GetPosition adds SHIFT back to map positions, so the
    /// two offsets cancel for anything parented to the grid.
    /// </summary>
    const int SHIFT = 1528;

    List<Transform> parts = new List<Transform>();
    
    /// <summary>
    /// Each row is a pair of item keys for columns 0 and 1, read by GetPrefabByKey: 0 the coin
    /// prefab, 1 the gun prefab, -1 nothing.
    /// </summary>
    static int[][] pattern1 = new[]
    {
        new [] { 0, 1 },
        new [] { 0, 0 },
        new [] { 1, 0 },
        new [] { -1, -1 }
    };
    
    static int[][] pattern2 = new[]
    {
        new[] { 0, 1 },
        new[] { 0, 1 },
        new[] { 0, 1 },
        new[] { 0, 0 }
    };
    
    static int[][] pattern3 = new[]
    {
        new[] { 1, -1 },
        new[] { 1, -1 },
        new[] { 1, 0 },
        new[] { 0, 0 }
    };
    
    static int[][] pattern4 = new[]
    {
        new[] { -1, -1 },
        new[] { -1, -1 },
        new[] { 0, 0 },
        new[] { 0, 0 }
    };
    
    static int[][] pattern5 = new[]
    {
        new[] { -1, -1 },
        new[] { -1, -1 },
        new[] { -1, 1 },
        new[] { -1, 0 }
    };
    
    /// <summary>
    /// OnScroll draws its next pattern at random from this list once the current one's rows are
    /// used up.
    /// </summary>
    List<int[][]> patterns = new List<int[][]>{pattern1, pattern2, pattern3};

    private int patternStep;
    private int[][] pattern;

    /// <summary>
    /// Build numbers its parts 989 at the bottom up to 998 at the top, so the cat starts one row
    /// below the top part.
    /// </summary>
    FlatHexPoint catPoint = new FlatHexPoint(0, 997);

    private void Start()
    {
    }

    public void PlayWoosh()
    {

        AbstractLazySingleton<AudioManager>.Instance.PlayOneShot(WooshAudioClip);
    }

    private void Update()
    {
        bool clickLeft = false;
        bool clickRight = false;
        
        if(Input.GetMouseButtonDown(0))
        {
            var worldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
           
            // The screen splits at world x 0: a click at or left of it counts as left, one right
            // of it as right.
            clickLeft = worldPos.x <= 0;
            clickRight = worldPos.x > 0;
        }
        
        bool goLeft = clickLeft || Input.GetKeyDown(KeyCode.LeftArrow);
        bool goRight = clickRight || Input.GetKeyDown(KeyCode.RightArrow);

        // From (0, 997), right steps to (1, 996), right again moves down to (1, 995), and left
        // from there steps to (0, 995).
        if ((goLeft && catPoint.X == 0) || (goRight && catPoint.X == 1))
        {
            GoDown();
        }
        else if (goLeft && catPoint.X == 1)
        {
            GoLeft();
        }
        else if (goRight && catPoint.X == 0)
        {
            GoRight();
        }
        else
        {
            // Scrolling runs only on frames without a move. velocity is a fresh local each frame,
            // so SmoothDamp carries no speed between frames; the 0.01 threshold keeps OnScroll
            // from running once the grid has settled.
            float velocity = 1;

            var gridPos = grid.transform.position;
            gridPos.y = Mathf.SmoothDamp(grid.transform.position.y, targetPos.y, ref velocity, Time.deltaTime * 2.5f);

            float diff = Math.Abs(grid.transform.position.y - gridPos.y);

            if (diff > 0.01f)
            {
                grid.transform.position = gridPos;
                OnScroll();
            }
        }
    }

    private void GoRight()
    {
        // A diagonal step descends half a hex height, so the grid rises by half; GoDown raises it
        // by a full height.
        targetPos += new Vector3(0, HexGridBuilder.FlatHexDimensions.y / 2f);

        catPoint += new FlatHexPoint(1, -1);
            
        PlayWoosh();

        UpdateCatPosition();
    }

    private void GoLeft()
    {
        targetPos += new Vector3(0, HexGridBuilder.FlatHexDimensions.y / 2f);

        catPoint += new FlatHexPoint(-1, 0);
        
        PlayWoosh();

        UpdateCatPosition();
    }

    private void GoDown()
    {
        targetPos += new Vector3(0, HexGridBuilder.FlatHexDimensions.y);
        
        catPoint += new FlatHexPoint(0, -1);
        
        PlayWoosh();

        UpdateCatPosition();
    }

    private void OnScroll()
    {
        Transform scrolledOff = null;

        for (int i = 0; i < parts.Count; i++)
        {
            var part = parts[i];

            // Every part above y 1200 loses the item on its row, but only the last such part found
            // is moved this frame.
            if (part.position.y > 1200)
            {
                scrolledOff = part;
                
                var point = part.GetComponent<DiggerPartController>().point;

                RemoveItemsWithY(point.Y);
            }
        }

        if (scrolledOff)
        {
            var newPos = scrolledOff.localPosition;
            // Dropping by GRID_HEIGHT hex heights, the length of the whole stack, puts the part
            // just under the lowest one.
            newPos.y -= HexGridBuilder.FlatHexDimensions.y * GRID_HEIGHT;

            scrolledOff.localPosition = newPos;
            
            // The new row sits seven rows under the cat, or six when the cat is in column 1: cat
            // (0, 990) gives row 983, cat (1, 990) gives 984.
            var point = new FlatHexPoint(0, catPoint.Y - 7 + catPoint.X);
            scrolledOff.GetComponent<DiggerPartController>().point = point;

            if (pattern == null)
            {
                pattern = patterns.RandomItem();
            }
            
            AddTestItem(point, GetPrefabByKey(pattern[patternStep][0]));
            
            AddTestItem(new FlatHexPoint(1, catPoint.Y - 7 + catPoint.X), GetPrefabByKey(pattern[patternStep][1]));

            patternStep++;

            // After the last row the step wraps to 0 and a new random pattern is chosen, which may
            // be the same one.
            if (patternStep == pattern.Length)
            {
                patternStep = 0;
                
                pattern = patterns.RandomItem();
            }
        }
    }

    void RemoveItemsWithY(int y)
    {
        // Only the last pair in enumeration order whose Y matches is removed and despawned; the
        // First() value is a placeholder that changed keeps from being used.
        if (testItems.Count > 0)
        {
            var last = testItems.First();
            bool changed = false;
            
            foreach (var pair in testItems)
            {
                if (pair.Key.Y.Equals(y))
                {
                    last = pair;
                    changed = true;
                }
            }

            if (changed)
            {
                testItems.Remove(last.Key);

                var pool = PoolManager.Pools["CommonPool"];

                pool.Despawn(last.Value);
            }
        }
    }

    public Transform GetPrefabByKey(int key)
    {
        switch (key)
        {
            case 0:
                return Prefabs.Instance.coin.transform;
            case 1:
                return Prefabs.Instance.gun.transform;
        }

        // Any other key, such as -1 in the patterns, yields null, which AddTestItem skips, leaving
        // that cell empty.
        return null;
    }

    public void Build()
    {
        // A second game starts as the first: the last game's parts, items, cat, score and pattern go,
        // and the grid is back where the parts are laid out.
        grid.position = Vector3.zero;
        foreach (var part in parts) Destroy(part.gameObject);
        parts.Clear();
        foreach (var item in testItems.Values) PoolManager.Pools["CommonPool"].Despawn(item);
        testItems.Clear();
        catPoint = new FlatHexPoint(0, 997);
        counterValue = 0;
        counter.text = "0";
        pattern = null;
        patternStep = 0;

        for (int i = 0; i < GRID_HEIGHT; i++)
        {
            var part = Instantiate(Prefabs.Instance.hexGridPart);
            part.transform.parent = grid;

            // The grid is at zero here, so the parts stack one hex height apart from y 0 upward.
            part.position = new Vector3(0, i * HexGridBuilder.FlatHexDimensions.y);

            part.gameObject.SetActive(true);

            part.GetComponent<DiggerPartController>().point = new FlatHexPoint(0, 989 + i);
            
            parts.Add(part);
        }

        grid.position = new Vector3(0, -SHIFT);
        targetPos = grid.position;
        
        HexGridBuilder.Build();

        AbstractLazySingleton<Timer>.Instance.DoAfterTime(1.0f, () =>
        {
        });

        UpdateCatPosition();
    }

    void AddTestItem(FlatHexPoint point, Transform prefab)
    {
        if (prefab == null)
        {
            return;
        }
        
        if (testItems.ContainsKey(point))
        {
            return;
        }

        var pool = PoolManager.Pools["CommonPool"];
        
        var item = pool.Spawn(prefab);
        Constants.FadeTransformNow(item, 1);
        
        item.parent = grid;
        testItems.Add(point, item);

        item.localPosition = GetPosition(point);
    }

    public Vector3 GetPosition(FlatHexPoint point)
    {
        Vector3 localPos = HexGridBuilder.map[point];
        
        localPos.y += SHIFT;
        
        return localPos;
    }
    
    void UpdateCatPosition()
    {
        cat.localPosition = GetPosition(catPoint);

        if (testItems.Count > 0)
        {
            var last = testItems.First();
            bool changed = false;

            foreach (var pair in testItems)
            {
                if (pair.Key.X.Equals(catPoint.X) && pair.Key.Y.Equals(catPoint.Y))
                {
                    last = pair;
                    changed = true;
                    
                    AbstractLazySingleton<AudioManager>.Instance.PlayOneShot(PopAudioClip, 0.3f);

                    var item = last.Value;
                    
                    var pos = item.position;
                    pos.z = -15;
                    item.position = pos;
                    
                    item.parent = null;

                    var seq = DOTween.Sequence();

                    // The item first swings up and left, 300 + 200 × X to the left and 200 + 10 ×
                    // (1 to 9) up, that is 210 to 290, over one second; it then flies to the
                    // counter and goes back to the pool.
                    seq.Append(item.DOMove(new Vector3(item.position.x - 300 - 200 * pair.Key.X,
                            item.position.y + 200 + GRID_HEIGHT * UnityEngine.Random.Range(1, GRID_HEIGHT)), 1)
                        .SetEase(Ease.OutCirc));
                    seq.Append(item.DOMove(counter.transform.position, 1).SetEase(Ease.InOutCubic)
                        .OnComplete(() =>
                        {
                            var pool = PoolManager.Pools["CommonPool"];

                            pool.Despawn(item);
                        }));

                    var entity = item.GetComponent<MapEntity>();

                    // An item without a MapEntity is a pickup and adds one to the score. One with
                    // a MapEntity plays the shot sound and opens the game-over message, whose OK
                    // button closes the board view and opens the title view.
                    if (entity == null)
                    {
                        counterValue++;
                        counter.text ="" + counterValue;  
                    }
                    else
                    {
                        AbstractLazySingleton<AudioManager>.Instance.PlayOneShot(shotAudioClip, 0.3f);

                        Views.Get<MessageViewHandler>().Open(
                            "GAME OVER\nYour score: " + counterValue,
                            false,
                            new[]
                            {
                                new ButtonValues {
                                    text = "OK",
                                    action = () =>
                                    {
                                        Views.Get<DiggerBoardViewHandler>().Close();
                                
                                        Views.Get<View.TitleViewHandler>().Open();
                                    }
                                }
                            },
                            false
                        );
                    }
                }
            }

            // Removal waits until after the loop, since changing the dictionary while enumerating
            // it would throw.
            if (changed)
            {
                testItems.Remove(last.Key);
            } 
        }
    }
}
