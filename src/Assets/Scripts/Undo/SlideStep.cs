/*
 * Undoes one slide by sliding the top-layer entity at p1 to the map position of p2 over 0.07
 * seconds. It calls back when the slide finishes, which lets JumpStep chain these undos one after
 * another.
 */
using System;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Grid;
using Assets.Scripts.Input;
using Assets.Scripts.View;
using Assets.Scripts.View.Attribute;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace Assets.Scripts.Undo
{
    public class SlideStep
    { 
        public RectPoint p1; 
        public RectPoint p2;
        public bool hasSimpleArrow;
        public float arrowAngle;

        public void Undo(Action callback)
        {
            var entity = EntitiesController.Instance.GetByPoint(p1, MapLayer.Top);
            entity.Slide(GridBuilder.map[p2], p1, p2, true, () =>
            {   
                callback();
            }, 0.07f);
                        
            // The arrow at p2 is recreated with its stored angle at once, without waiting for the
            // slide to end.
            if (hasSimpleArrow)
            {  
                EntitiesController.Instance.CreateMapEntity(p2, Prefabs.Instance.GetByName("SimpleArrow"), new Domain.JsonPuzzleCell()
                {
                    arrowAngle = arrowAngle
                });                
            }
        }
    }
}
