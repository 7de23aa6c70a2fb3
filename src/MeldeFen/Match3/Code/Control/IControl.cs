using System;
using System.Collections.Generic;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Control
{
    /// <summary>
    /// The rules of one game mode (classic swaps or line drawing): input, hints, pop delays, bomb
    /// creation, win clearance and the mode's level and art settings.
    /// </summary>
    public interface IControl : ITouchHandler
    {
        /// <summary>
        /// Cell size in map units.
        /// </summary>
        int Side { get; }

        /// <summary>
        /// Resources folder of the mode's levels.
        /// </summary>
        string FolderName { get; }

        /// <summary>
        /// Resources folder of the mode's mechanic nodes.
        /// </summary>
        string NodesFolder { get; }

        IEnumerable<KeyValuePair<string, Func<AbstractToken>>> TokenMakers { get; }

        void RemoveMatchesBy3(bool keepFixedColors);

        void EnsureMoveAvailable();

        void SetUpWaitingForShake();

        void OnPuzzleLoaded();

        void StopWaitingForHint();

        void StopHintAnimation();

        void ResetCheck();

        bool IsCreatesBomb(List<AbstractToken> list, AbstractToken host);

        float GetDelayToToken(AbstractToken t1, AbstractToken t2, M3Core.PopContext popContext);

        AbstractBomb CreateBomb(List<AbstractToken> list, AbstractToken host, List<AbstractToken> collateralBombs);

        bool CanAffectOnPop(RectPoint point, RectPoint direction);

        void UpdateRainbowView();

        void Update_Pop();

        void OnFixedUpdate();

        void ClearBombsOnWin();

        void Clear();

        bool IsGoodBoard();

        void NextMove();

        NewPuzzleJson CreateEmptyPuzzle();

        int[] GetSpriteIds(tk2dBaseSprite sprite);

        string[] GetTileNames();

        void AddMockupUIItems();

        void OnLoadUIMockup();

        void OnTokenSelected(RectPoint point, bool value);
    }
}
