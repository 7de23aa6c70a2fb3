/*
 * Lists the level files found on disk in pages of 20 for a LevelsViewController and launches the
 * chosen level. GetLevels is the shared source: it reads the .json files in the control's folder,
 * keeps those that start with the current puzzle name's part before '-', and orders them by the
 * number after '-'. OnEnable sets the page count from that list, UpdatePage writes file names into
 * each page's level items, and OpenLevel hides this view and starts the core game with the
 * selected file.
 */
namespace UI
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Assets.Scripts;
    using Assets.Scripts.Json;
    using Assets.TK2DEasyBinding.Bindings;
    using Assets.TK2DEasyBinding.Core;
    using MeldeFen.Match3.Code;
    using Gamelogic.Extensions;
    using JetBrains.Annotations;
    using UnityEngine;
    using Debug = UnityEngine.Debug;

    public class MyLevelsViewHandler : Singleton<MyLevelsViewHandler>, ILevelsViewControllerHandler
    {
        public M3Core M3Core;
        public tk2dTextMesh PageTitle;
        public M3Launcher Launcher;

        private int _currentPage;

        public void Init()
        {
        }

        private void OnEnable()
        {
            var numOfLevels = GetLevels().Count;
            // Pages round up: 41 levels give 2 + 1 = 3 pages, while 40 give exactly 2.
            var pages = numOfLevels / 20 + ((numOfLevels % 20) == 0 ? 0 : 1);
            var levelsViewController = GetComponent<LevelsViewController>();
            levelsViewController.TotalPages = pages;
            levelsViewController.SetTotalPages(pages, _currentPage);
            levelsViewController.UpdatePages();
        }

        public void SetUpLastPage(tk2dItemsBinding binding)
        {
        }

        public void SetUpLocks(GameObject page, tk2dItemsBinding binding)
        {
        }

        public bool IsLevelOpen(int pack, int levelInPack)
        {
            // Every level counts as open.
            return true;
        }

        public void OpenLevel(int levelNumber)
        {
            var levels = GetLevels();

            // levelNumber counts from 1; a number past the end returns without changing anything.
            if (levelNumber - 1 >= levels.Count)
            {
                return;
            }

            var file = levels[levelNumber - 1];

            gameObject.SetActive(false);

            // The puzzle name is the file name up to its first dot.
            M3Core.puzzleName = file.Name.Split('.')[0];
            M3Core.gameObject.SetActive(true);
            Launcher.uiController.gameObject.SetActive(true);

            if (M3Core.EditorUtils != null)
            {
                M3Core.EditorUtils.LoadPuzzle(M3Core.puzzleName);
            }
        }

        public void UpdateTitle(LevelsViewController levelsViewController, int prevPage, int curPage)
        {
            // Kept so it is passed back to SetTotalPages when the view is enabled again.
            _currentPage = curPage;
            PageTitle.text = "Page #" + curPage;
        }

        public void UpdatePage(GameObject page)
        {
            var levelItemsBinding = page.GetComponentInChildren<tk2dItemsBinding>(true);
            // Path holds the page's pack number, counting from 1, as text. Slot i maps to file
            // index pack·20 + i, e.g. Path "2" and slot 3 give 23. Slots past the end of the file
            // list get empty text.
            var packNumber = int.Parse(levelItemsBinding.Path) - 1;
            var files = GetLevels();
            for (int i = 0; i < levelItemsBinding.ItemBindings.Count; i++)
            {
                var itemBinding = levelItemsBinding.ItemBindings[i];
                var levelNumber = packNumber*20 + i;
                var name = string.Empty;
                if (levelNumber < files.Count)
                {
                    name = files[levelNumber].Name.Split('.')[0];
                }
                var item = itemBinding.Item as LevelItemView;
                item.Text = name;
                // Setting Text on the item alone does not change the row; SetItem pushes the item
                // to the row again.
                itemBinding.SetItem(item);
            }
        }

        [NotNull]
        public static List<FileInfo> GetLevels()
        {
            var control = M3Core.Instance.Control;
            var folder = new DirectoryInfo(M3EditorUtils.GetPuzzlesPersistentDataPath() + "/" + control.FolderName);
            // A missing folder gives an empty list rather than an exception.
            var allLevels = folder.Exists ? folder.GetFiles("*.json") : new FileInfo[0];
            var prefix = M3Core.Instance.puzzleName.Split('-')[0];
            // File names must have the form prefix-number.json. The part after the first '-' is
            // parsed as an int, so 10 sorts after 9, and a name without that form makes int.Parse
            // throw.
            var list =
                allLevels
                    .Where(info => info.Name.StartsWith(prefix))
                    .OrderBy(info => int.Parse(info.Name.Split('.')[0].Split('-')[1]))
                    .ToList();

            
            return list;
        }

        /// <summary>
        /// Prints the name of each level whose puzzle has a positive maxTime, loading every listed
        /// file through M3EditorUtils.
        /// </summary>
        private static void ShowTimedLevels()
        {
            var levels = GetLevels();
            foreach (var info in levels)
            {
                var puzzle = M3EditorUtils.LoadAndDeserializeFromDropbox<NewPuzzleJson>(M3Core.Instance.Control.FolderName + "/" + info.Name);
                if (puzzle.maxTime > 0)
                {
                    print("timed level: " + info.Name);
                }
            }
        }
    }
}
