/*
 * Finds same-coloured groups of tokens on the M3Core board. ScanFor3 grows a straight run of three
 * or more through one token, then branches across that run at each of its cells, so L and T shapes
 * join into one match. ScanForLineLongEnough follows a bent chain through all eight neighbours.
 * ScanFor2 looks for a single swap that completes a match: it tries candidate swaps in the model,
 * scores each with ScanFor3 and swaps back. All scans share the result buffers and targetColor, so
 * each public scan overwrites what the previous one returned, and the two checked sets are static,
 * shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using JetBrains.Annotations;

public class M3Scanner
{
    #region Private

    /// <summary>
    /// Index 0 is the vertical axis and index 1 the horizontal one; the code switches axis with
    /// (index + 1) % 2.
    /// </summary>
    private static readonly RectPoint[][] DirectionPairs = new[]
    {
        new[] {RectPoint.North, RectPoint.South},
        new[] {RectPoint.East, RectPoint.West}
    };

    /// <summary>
    /// Order in which FindLineLongEnough tries neighbours, clockwise from North; the first fitting
    /// neighbour wins, so this order decides the chain's shape.
    /// </summary>
    private static readonly RectPoint[] Directions = new[]
    {
        RectPoint.North,
        RectPoint.NorthEast,
        RectPoint.East,
        RectPoint.SouthEast,
        RectPoint.South,
        RectPoint.SouthWest,
        RectPoint.West,
        RectPoint.NorthWest,
    };

    private readonly M3Core m3Core;

    /// <summary>
    /// Tokens of the current scan; ScanFor3 returns this very object, so a caller that keeps it
    /// must copy it before the next scan.
    /// </summary>
    private readonly OrderedSet<AbstractToken> result = new OrderedSet<AbstractToken>();
    /// <summary>
    /// Run found by ScanForOneColorPart or ScanForOneColorPartWithInterval, read by the
    /// FormScannerResult methods.
    /// </summary>
    private readonly List<RectPoint> resultList = new List<RectPoint>();
    /// <summary>
    /// Cells of the run FillLine is building; the recursion reuses it, which is why FillLine
    /// iterates over a copy.
    /// </summary>
    private readonly List<RectPoint> line = new List<RectPoint>();

    /// <summary>
    /// Colour every comparison uses; set at the start of each scan and also read by CheckPoint.
    /// </summary>
    private TokenColor targetColor;

    /// <summary>
    /// Cells already walked, one set per axis and indexed like DirectionPairs, so one ScanFor3
    /// walks a cell at most once per axis and the recursion ends.
    /// </summary>
    private static readonly List<HashSet<RectPoint>> checkedSets = new List<HashSet<RectPoint>>
    {
        new HashSet<RectPoint>(),
        new HashSet<RectPoint>()
    };

    /// <summary>
    /// Union built by the list overload of ScanFor3, reused and returned on each call.
    /// </summary>
    private readonly OrderedSet<AbstractToken> globalResult = new OrderedSet<AbstractToken>();

    /// <summary>
    /// Returned for tokens that cannot match; it is shared, so callers must not add to it.
    /// </summary>
    private static readonly OrderedSet<AbstractToken> EmptyHashSet = new OrderedSet<AbstractToken>();

    #endregion

    public M3Scanner(M3Core m3Core)
    {
        this.m3Core = m3Core;
    }

    [NotNull]
    public OrderedSet<AbstractToken> ScanFor3(List<AbstractToken> tokens)
    {
        // Each single-token scan clears result, so its tokens are merged here before the next scan
        // runs; the set drops duplicates.
        globalResult.Clear();
        for (var i = 0; i < tokens.Count; i++)
        {
            globalResult.AddRange(ScanFor3(tokens[i]));
        }
        return globalResult;
    }

    [NotNull]
    public OrderedSet<AbstractToken> ScanFor3(AbstractToken token)
    {
        // Null, uncoloured, unplaced or not-ready tokens give the shared empty set.
        if (token == null || token.Color == TokenColor.None || !m3Core.tokens.ContainsKey(token.Point) || !token.IsReadyForMatching)
        {
            return EmptyHashSet;
        }

        // The sets still hold cells from the previous scan, and those cells would block this walk.
        foreach (var set in checkedSets)
        {
            set.Clear();
        }

        result.Clear();
        targetColor = token.Color;

        // Vertical runs are tried first, and a vertical run already branches horizontally inside
        // FillLine; the horizontal pass runs only when no vertical run of three exists.
        FillLine(token.Point, 0);
        if (result.Count == 0)
        {
            FillLine(token.Point, 1);
        }
        return result;
    }

    [CanBeNull]
    public ScannerResult ScanForLongestLine()
    {
        var list = new List<ScannerResult>();
        ScanForLineLongEnough(list);
        // Null when no chain of three or more was found; otherwise the chain with the most tokens.
        var bestByCount = list.IsEmpty() ? null : list.MaxBy(r => r.count);
        return bestByCount;
    }

    /// Если nullable без параметров, не будет искать максимальное;
    public bool ScanForLineLongEnough([CanBeNull] List<ScannerResult> list = null)
    {
        // Every cell starts a chain from its interactive token. With a list, every chain of three
        // or more is collected and the method ends with false; without one, it returns true at the
        // first chain found.
        for (var x = 0; x < m3Core.width; x++)
        {
            for (var y = 0; y < m3Core.height; y++)
            {
                // result holds the chain under construction and restarts for each start cell.
                result.Clear();
                var point = new RectPoint(x, y);
                var src = result.IsEmpty() ? m3Core.GetInteractiveToken(point) : m3Core.GetTokenReadyForMatching(point);
                var token = src;
                if (token == null)
                {
                    // nullable check - fast
                    continue;
                }
                targetColor = token.Color;
                result.Add(token);
                var find = FindLineLongEnough(point, list);
                if (find && list == null)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Grows the chain in result one neighbour at a time from point, recursing on the chosen
    /// neighbour. It takes only the first neighbour in Directions order that is ready, has
    /// targetColor, is not yet in the chain and is not cut off by a cell divider, and it never
    /// backtracks to try another. Each step adds a new token, so the recursion ends.
    /// </summary>
    private bool FindLineLongEnough(RectPoint point, [CanBeNull] List<ScannerResult> list)
    {
        AbstractToken next = null;
        foreach (var rectPoint in Directions)
        {
            var abstractToken = m3Core.GetTokenReadyForMatching(point + rectPoint);
            if (abstractToken == null)
            {
                // nullable check - fast
                continue;
            }

            if (abstractToken.Color != targetColor)
            {
                // fast
                continue;
            }

            if (result.Contains(abstractToken))
            {
                // Already in chain
                continue;
            }

            // The chain's last token is the one at point, since each chosen token is added before
            // the method recurses from it.
            var chainEnd = result.IsEmpty() ? null : result.Last();
            if (chainEnd != null)
            {
                if (CellDividersMechanicNode.IsThereBorderBetweenDiagAndOrthCases(chainEnd.Point, abstractToken.Point))
                {
                    continue;
                }
            }

            next = abstractToken;
            break;
        }
        // At a dead end with a list, a chain of three or more is stored as a copy, because result
        // is reused for the next start cell.
        if (next == null)
        {
            if (list == null)
            {
                return false;
            }
            if (result.Count > 2)
            {
                list.Add(new ScannerResult
                {
                    // копирую для сравнения и обработки снаружи
                    list = new List<AbstractToken>(result),
                    count = result.Count
                });
                return true;
            }
            return false;
        }
        result.Add(next);
        // Without a list, the search stops as soon as the chain holds three tokens and at least
        // one of them is interactive, for example a start token, its North neighbour and that
        // neighbour's North neighbour.
        if (list == null && result.Count > 2)
        {
            if (result.Any(t => t.IsInteractive))
            {
                return true;
            }
        }
        return FindLineLongEnough(next.Point, list);
    }

    public ScannerResult ScanFor2()
    {
        // A swap is recorded only if it beats the best count so far, so each call restarts the
        // count at zero.
        bestScanFor2Count = 0;
        var list = new List<ScannerResult>();
        // First, vertical runs are read northward from each cell, then horizontal runs eastward;
        // only runs of exactly two are handed on to be completed by a swap.
        for (var i = 0; i < m3Core.width; i++)
        {
            for (var j = 0; j < m3Core.height; j++)
            {
                ScanForOneColorPart(new RectPoint(i, j), RectPoint.North);
                if (resultList.Count == 2)
                {
                    FormScannerResult(list, 0);
                }
            }
        }

        for (var i = 0; i < m3Core.height; i++)
        {
            for (var j = 0; j < m3Core.width; j++)
            {
                ScanForOneColorPart(new RectPoint(j, i), RectPoint.East);
                if (resultList.Count == 2)
                {
                    FormScannerResult(list, 1);
                }
            }
        }

        // Only when no adjacent pair can be completed does the scan look for two same-coloured
        // tokens with one cell between them.
        if (list.IsEmpty())
        {
            for (var i = 0; i < m3Core.width; i++)
            {
                for (var j = 0; j < m3Core.height; j++)
                {
                    ScanForOneColorPartWithInterval(new RectPoint(i, j), RectPoint.North);
                    if (resultList.Count == 2)
                    {
                        FormScannerResultWithInterval(list, 0);
                    }
                }
            }
            for (var i = 0; i < m3Core.height; i++)
            {
                for (var j = 0; j < m3Core.width; j++)
                {
                    ScanForOneColorPartWithInterval(new RectPoint(j, i), RectPoint.East);
                    if (resultList.Count == 2)
                    {
                        FormScannerResultWithInterval(list, 1);
                    }
                }
            }
        }

        // Null when no swap makes a match; otherwise the swap whose match has the most tokens.
        return list.IsEmpty() ? null : list.MaxBy(r1 => r1.count);
    }

    /// <summary>
    /// For a gapped pair, tries the tokens on both sides of the gap cell, each swapped into the
    /// gap.
    /// </summary>
    private void FormScannerResultWithInterval([NotNull] ICollection<ScannerResult> list, int directionsIndex)
    {
        var directions = DirectionPairs[directionsIndex];
        var directions2 = DirectionPairs[(directionsIndex + 1) % 2];
        var one = resultList[0];

        //(XO_X)    (XOXX)
        //(___X)    (__OX)
        //(____)    (__OX)
        //(____)    (____)
        var p0 = one + directions[0] + directions2[0];
        var p1 = one + directions[0] + directions2[1];
        CheckPoint(list, p0, one, directions[0], directions2[1]);
        CheckPoint(list, p1, one, directions[0], directions2[0]);
    }

    /// <summary>
    /// For an adjacent pair, tries both ends. The cell just past an end is the slot, and the
    /// candidates are the token two cells past that end and the tokens on either side of the slot.
    /// For a vertical pair, the north end's slot is the cell north of it, and the candidates are
    /// the cell two north plus the cells east and west of the slot.
    /// </summary>
    private void FormScannerResult([NotNull] ICollection<ScannerResult> list, int directionsIndex)
    {
        var directions = DirectionPairs[directionsIndex];
        var directions2 = DirectionPairs[(directionsIndex + 1) % 2];

        //(XXOX)    (XXXO)
        //(_X__)    (___X)
        //(_X__)    (___X)
        //(_X__)    (____)
        for (var j = 0; j < directions.Length; j++)
        {
            // With j = 0 the last point is paired with the forward scan direction, and with j = 1
            // the first point with the backward one, so each end looks away from the pair.
            var point = resultList[j == 1 ? 0 : resultList.Count - 1];
            var point2 = point + directions[j]*2;
            var point3 = point + directions[j] + directions2[0];
            var point4 = point + directions[j] + directions2[1];
            // resultDir is the move from the candidate into the slot: back along the axis for the
            // far candidate, across it for the side ones.
            CheckPoint(list, point2, point, directions[j], directions[(j + 1)%2]);
            CheckPoint(list, point3, point, directions[j], directions2[1]);
            CheckPoint(list, point4, point, directions[j], directions2[0]);
        }
    }

    /// <summary>
    /// Largest match recorded during the current ScanFor2.
    /// </summary>
    private int bestScanFor2Count;

    /// <summary>
    /// Records the swap of the candidate at tokenBPoint into the slot beside oneColorSidePoint,
    /// provided both tokens are interactive, the candidate has the pair's colour and no divider
    /// separates the two cells. The swap happens in the model only; it is scored with ScanFor3 on
    /// the moved token and undone before anything else reads the board.
    /// </summary>
    private void CheckPoint(
        [NotNull] ICollection<ScannerResult> list, RectPoint tokenBPoint, RectPoint oneColorSidePoint,
        RectPoint mainDir, RectPoint resultDir)
    {
        var slotPoint = oneColorSidePoint + mainDir;
        AbstractToken tokenA;
        AbstractToken tokenB;
        if ((tokenB = m3Core.GetInteractiveToken(tokenBPoint)) == null)
        {
            return;
        }
        if ((tokenA = m3Core.GetInteractiveToken(slotPoint)) == null)
        {
            return;
        }
        if (tokenB.Color != targetColor)
        {
            return;
        }
        if (CellDividersMechanicNode.IsThereBorderBetween(slotPoint, tokenBPoint))
        {
            return;
        }
        m3Core.SwapTokensInModel(tokenA, tokenB);
        var match = ScanFor3(tokenB);
        m3Core.SwapTokensInModel(tokenA, tokenB);
        // Ties and smaller matches are dropped, so counts in the list only rise, and the first
        // swap found at a given size is the one kept.
        if (match.Count <= bestScanFor2Count)
        {
            return;
        }
        bestScanFor2Count = match.Count;
        // match is the scanner's reused result set, hence the copy.
        list.Add(new ScannerResult
        {
            one = tokenBPoint,
            direction = resultDir,
            list = match.ToList(),
            count = match.Count
        });
    }

    /// <summary>
    /// Collects in resultList the same-coloured ready cells from point onward in direction,
    /// stopping at the first empty, unready or differently coloured cell. A start cell without a
    /// ready token leaves resultList and targetColor as they were.
    /// </summary>
    public void ScanForOneColorPart(RectPoint point, RectPoint direction)
    {
        var token = m3Core.GetTokenReadyForMatching(point);
        if (token == null)
        {
            return;
        }
        targetColor = token.Color;
        resultList.Clear();
        while (true)
        {
            resultList.Add(point);
            point += direction;
            token = m3Core.GetTokenReadyForMatching(point);
            if (token == null)
            {
                break;
            }
            if (token.Color != targetColor)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Puts point1 and the cell two steps on into resultList only when both hold ready tokens of
    /// one colour; the middle cell is not checked.
    /// </summary>
    public void ScanForOneColorPartWithInterval(RectPoint point1, RectPoint direction)
    {
        var token = m3Core.GetTokenReadyForMatching(point1);
        if (token == null)
        {
            return;
        }
        resultList.Clear();
        targetColor = token.Color;
        var point2 = point1 + direction*2;
        if ((token = m3Core.GetTokenReadyForMatching(point2)) != null && token.Color == targetColor)
        {
            resultList.Add(point1);
            resultList.Add(point2);
        }
    }

    /// <summary>
    /// Walks both ways along the axis given by index to gather the same-coloured run through
    /// startPoint. A run of three or more is added to result, and the method recurses across the
    /// run at each of its cells.
    /// </summary>
    private void FillLine(RectPoint startPoint, int index)
    {
        var directions = DirectionPairs[index];
        var set = checkedSets[index];
        line.Clear();
        line.Add(startPoint);
        for (var i = 0; i < directions.Length; i++)
        {
            var point = startPoint + directions[i];
            // startPoint never goes into the set but its walked neighbours do, so a cross walk
            // that re-enters from a branch stops at once.
            while (!set.Contains(point))
            {
                var token = m3Core.GetTokenReadyForMatching(point);
                if (token == null)
                {
                    break;
                }
                if (token.Color != targetColor)
                {
                    break;
                }
                line.Add(point);
                set.Add(point);
                point += directions[i];
            }
        }
        // Runs shorter than three add nothing, not even startPoint.
        if (line.Count < 3)
        {
            return;
        }
        // Copied because the recursive calls clear and refill line.
        foreach (var point in line.ToArray())
        {
            result.Add(m3Core.tokens[point]);
            FillLine(point, (index + 1)%2);
        }
    }

    /// <summary>
    /// Result handed to callers. For ScanFor2, one is the token to move and direction is the move
    /// that makes the match; list is a copy of the matched or chained tokens and count is their
    /// number.
    /// </summary>
    public class ScannerResult
    {
        public RectPoint one;
        public RectPoint direction;
        public List<AbstractToken> list;
        public int count;
    }
}
