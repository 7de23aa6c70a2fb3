/*
 * Declares level-select hooks: setup, page and lock preparation, an open check by pack and level,
 * opening a level, and title and page updates.
 */
using Assets.TK2DEasyBinding.Bindings;
using UnityEngine;

public interface ILevelsViewControllerHandler
{
    void Init();
    void SetUpLastPage(tk2dItemsBinding binding);
	void SetUpLocks(GameObject page, tk2dItemsBinding binding);
    bool IsLevelOpen(int pack, int levelInPack);
    void OpenLevel(int levelNumber);
    void UpdateTitle(LevelsViewController levelsViewController, int prevPage, int curPage);
    void UpdatePage(GameObject page);
}
