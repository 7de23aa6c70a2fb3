/*
 * Shows the tasks popup for the active room: a progress bar with a count, fix tasks, an invite
 * task when a floor is free, and a cat counter. Open reads the active room and the saved tree
 * state, fills the task list and hides the tree UI. Close undoes the button hooks and brings the
 * tree UI back. AddBlackie writes a new cat entry to the save, saves it, and then asks TreeView to
 * spawn its controller. The count of cats on screen picks that cat's pupils and apparel.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Domain;
using Assets.Scripts.View;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using DG.Tweening.Core;
using Gamelogic.Extensions;
using State;
using Tree.Code.Tasks;
using UnityEngine;
using View.Challenge;
using Random = UnityEngine.Random;

namespace Tree
{
    public class TreeTasksView : SimpleView
    {
        #region Child items
        public tk2dUIItem BgButton, OkButton, CloseButton;
        public TasksView TasksView;
        public tk2dUIProgressBar ProgressBar;
        public tk2dTextMesh ProgressText, EvderoText;

        public Transform EvderoCounter;
        
        /// <summary>
        /// A copy of the main cat, shown beside the counter text. It is created on the first Open
        /// and reused after that.
        /// </summary>
        private BlackieInTreeController _blkCounterIcon;
        #endregion


        public void Open()
        {
            gameObject.SetActive(true);
            Assets.Scripts.Constants.ShakeScale(1f, transform);
            BgButton.OnClick += Close;
            OkButton.OnClick += Close;
            CloseButton.OnClick += Close;

            var activeRoom = FloorController.ActiveRoomHanlder;
            // Tweens from the bar's current value, not from zero, to the room's completion percent
            // over one second.
            DOTween.To(value => ProgressBar.Value = value, ProgressBar.Value, activeRoom.GetCompletePercent(), 1.0f);
            
            var values = activeRoom.GetCompleteValues();
            ProgressText.text = string.Format("{0}/{1}", values[0], values[1]);

            var floorIndex = RoomHanlder.GetActiveIndex();
            // Floors from the active one to the end. For example, 5 floors with active index 1
            // gives 4. Each task view gets this value.
            var floorsToClear = RoomHanlder.FLOORS.Length - floorIndex;
            var nextThings = activeRoom.GetThingsToFix();
            var treeState = StateHolder.Instance.Save.TreeState;
            var roomKeys = treeState.GetOpenFloorKeys();
            var emptyFloorsSpace = GetEmtpyFloors(treeState);
            TasksView.Clear();
            foreach (var thingIndex in nextThings)
            {
                var taskView = TasksView.AddOne();
                taskView.Init(floorsToClear, thingIndex);
                // With a free floor, only the first fix task is listed. The invite task added
                // below fills the next slot.
                if (emptyFloorsSpace > 0)
                {
                    break;
                }
            }
            TreeView.Instance.HideUI();
            //add if we have free floors and cats
            if (emptyFloorsSpace > 0)
            {
                //there is at least 1 free floor
                var taskView = TasksView.AddOne();
                taskView.InitInviteBlackie(treeState.GetEmptyFloorKeys()[0]);
            }
            if (_blkCounterIcon == null)
            {
                var newCounter = Instantiate(TreeView.Instance.Blackie);
                newCounter.transform.SetParent(EvderoCounter);
                newCounter.transform.ResetLocal();
                newCounter.Cat.ResetPupils(Vector3.back);
                _blkCounterIcon = newCounter;
                _blkCounterIcon.CanSpeak = false;
                _blkCounterIcon.CanJumpLeftOrRight = false;
            }
            // Shows saved cats against open floors plus one, capped between 1 and the floor count.
            // For example, 2 open keys and 5 floors shows count/3.
            EvderoText.text = treeState.Evdero.Count + "/" + Mathf.Clamp(roomKeys.Count + 1, 1, RoomHanlder.FLOORS.Length);
        }

        public void AddBlackie()
        {
            var treeState = StateHolder.Instance.Save.TreeState;
            var emptyFloorsSpace = GetEmtpyFloors(treeState);
            print("Empty floors: " + emptyFloorsSpace);
            if (emptyFloorsSpace > 0)
            {
                //there is at least 1 free floor
                var emptyFloorKey = treeState.GetEmptyFloorKeys()[0];
                print("EMPTY " + emptyFloorKey);

                //create blackie json at empty floor
                var blackieJson = new BlackieInTreeJson
                {
                    RoomKey = emptyFloorKey,
                    PupilsIndex = GetNewPupilsIndex(),
                    ApparelIndex = GetNewApparelIndex()
                };    
                // The entry is saved before any controller exists. AddByJson then builds the
                // controller from this same entry.
                treeState.Evdero.Add(blackieJson);

                TreeView.Instance.UpdateMetaStarsView();
                StateHolder.Instance.SaveGame();

                TreeView.Instance.AddByJson(blackieJson, true);
            }
        }

        /// <summary>
        /// Space for a new cat is the open floors minus (saved cats - 1), kept between 0 and the
        /// floors not yet matched by cats. For example, 3 open floors, 2 cats and 5 floors gives 3
        /// - 1 = 2, within 0..3, so 2.
        /// </summary>
        private static int GetEmtpyFloors(JsonTreeState tree)
        {
            return Mathf.Clamp(
                tree.GetOpenFloorKeys().Count - (tree.Evdero.Count - 1),
                0, RoomHanlder.FLOORS.Length - tree.Evdero.Count);
        }

        /// <summary>
        /// Runs before AddByJson adds the new cat, so the count covers cats already shown. Up to 3
        /// cats gives count - 1 clamped into the pupils array, so 2 cats gives 1. More than 3 picks
        /// a random index with an exclusive upper bound.
        /// </summary>
        private static int GetNewPupilsIndex()
        {
            var catsCount = TreeView.Instance.Evdero.Count;
            var newPupilsIndex = Mathf.Clamp(catsCount - 1, 0, BlackieInTreeController.pupils.Length - 1);
            return catsCount <= 3 ? newPupilsIndex : Random.Range(0, BlackieInTreeController.pupils.Length);
        }
        
        /// <summary>
        /// Same clamp against the apparel array. For example, 2 shown cats gives index 1.
        /// </summary>
        private static int GetNewApparelIndex()
        {
            var catsCount = TreeView.Instance.Evdero.Count;
            return Mathf.Clamp(catsCount - 1, 0, TreeView.Instance.Apparels.Length - 1);
        }

        /// <summary>
        /// Unhooks the three buttons that Open hooked. The tree UI comes back at once, while the
        /// fade and the shrink to 0.8 run for 0.45 seconds before deactivation.
        /// </summary>
        public override void Close()
        {
            BgButton.OnClick -= Close;
            OkButton.OnClick -= Close;
            CloseButton.OnClick -= Close;
            Assets.Scripts.Constants.ShowCloseAnimation(new List<AnimationBundle>
            {
               new FadeInAnimationBundle  {Transform = transform},
               new ScaleAnimationBundle  {Transform = transform, Scale = 0.8f}
            }, () => gameObject.SetActive(false), 0.45f);
            TreeView.Instance.ShowUI();
        }
    }
}
