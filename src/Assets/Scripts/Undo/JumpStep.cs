/*
 * Reverses one recorded jump. It turns off every grid cell's highlights, then undoes the recorded
 * slides newest first, each starting only when the previous slide's animation calls back. Only
 * after that does it run the stored actions and jump the cat back. The cat is registered at its
 * new point and input is re-enabled only in the jump's completion callback, so the board stays
 * locked while the undo animates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Grid;
using Assets.Scripts.Input;
using Assets.Scripts.View;
using Assets.Scripts.View.Attribute;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using UnityEngine;
using State;
using MeldeFen.TK2DEasyBinding.MonoView;

namespace Assets.Scripts.Undo
{
    public class JumpStep : IStep
    {
        private readonly List<Action> actions = new List<Action>();
        
        private readonly List<SlideStep> slideSteps = new List<SlideStep>();

        public Vector3 newPosition;

        public RectPoint p1; 
        public RectPoint p2; 
        
        public void Undo()
        {
            GridBuilder.grid.Apply (c =>
            {
                c.EnableHighlight(false);
                c.EnablePossibleHighlight(false);
            });
            
            UndoSlides(UndoJump);
        }

        private void UndoSlides(Action callback)
        {
            if (slideSteps.IsEmpty())
            {
                callback();
                return;
            }

            // The last slide is taken and removed only in its completion callback, so slides
            // reverse in the opposite order to AddSlide, and the list is empty by the time the
            // jump runs.
            var step = slideSteps.Last();

            step.Undo(() =>
            {
                slideSteps.Remove(step);
                                
                UndoSlides(callback);
            });
        }

        private void UndoJump()
        {
            for(int i = 0; i < actions.Count; i++)
            {
                actions[i]();
            }
            
            var cat = EntitiesController.Instance.GetByPoint(p1, MapLayer.Top) as CatController;
            
            AbstractMonoView<BoardViewHandler>.Instance.PlayWoosh();
            
            // The top-layer entity at p1 is expected to be a CatController; it jumps from p1 and
            // is moved to p2 in the controller only when the animation ends.
            cat.Jump(newPosition, p1, p2, () =>
            {
                EntitiesController.Instance.MoveTo(p2, cat);
                EntitiesController.Instance.UpdateAuxArrows();
                InGameMouseHandler.canDoActions = true;
            },0.11f);
            
            Views.Get<BoardViewHandler>().HideRestartHighlight();
        }

        public void AddAction(Action action)
        {
            actions.Add(action);
        }
        
        public void AddSlide(SlideStep slideStep)
        {
            slideSteps.Add(slideStep);
        }
    }
}
