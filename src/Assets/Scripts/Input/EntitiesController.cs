/*
 * Tracks the map entities spawned on the grid in one shared list and runs their life cycle through
 * the "CommonPool" pool. CreateMapEntity spawns, places and initialises an entity and then
 * registers it. The destroy methods unregister an entity before despawning it, and ReparentByPoint
 * unregisters one without despawning. Lookups, cat selection and auxiliary arrow display all read
 * this same list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Domain;
using Assets.Scripts.Grid;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using PathologicalGames;
using UnityEngine;
using PoolManager = PathologicalGames.PoolManager;

namespace Assets.Scripts.Input
{
    public class EntitiesController : SimpleSingleton<EntitiesController>
    {
        /// <summary>
        /// Several entities can share a point, e.g. one on Bg and one on Top, and nothing here
        /// rejects a second entity on the same point and layer.
        /// </summary>
        private List<MapEntity> entities = new List<MapEntity>();

        public List<MapEntity> Entities => entities;

        /// <summary>
        /// Any matches any layer and a null filter matches everything. Returns the first match
        /// in list order, or null.
        /// </summary>
        public MapEntity GetByPoint(RectPoint point, MapLayer layer, Func<MapEntity, bool> filter = null)
        {
            return Entities.FirstOrDefault(entity =>
            {
                var result = entity.point.Equals(point);
                if (layer != MapLayer.Any)
                {
                    result = result && entity.Layer.Equals(layer);
                }
                if(filter != null)
                {
                    result = result && filter(entity);
                }
                return result;
            });
        }

        public void DestroyByPoint(RectPoint point, MapLayer layer)
        {
            // Only the first match goes, and further entities on the same point and layer stay,
            // unlike DestroyAllByPoint. Removing it from the list before despawning keeps later
            // lookups from returning a pooled object.
            var item = GetByPoint(point, layer);
            if (item == null)
            {
                return;
            }
            Entities.Remove(item);
            PoolManager.Pools["CommonPool"].Despawn(item.transform);
        }

        public void ReparentByPoint(RectPoint point, MapLayer layer)
        {
            var item = GetByPoint(point, layer);
            if (item == null)
            {
                return;
            }
            Entities.Remove(item);
            // The object stays in the scene, detached to the root, but is no longer tracked, so
            // GetByPoint will not find it.
            item.transform.parent = null;
        }

        public void DestroyAllByPoint(RectPoint point, MapLayer layer)
        {
            // ToList takes a snapshot, because removing from Entities while the query enumerates
            // it would throw. The layer must match exactly here, so Any is not a wildcard.
            var items = Entities.Where(entity => entity.point.Equals(point) && entity.Layer.Equals(layer)).ToList();
            foreach (var item in items)
            {
                // Unlike DestroyByPoint, running tweens are stopped before the object goes back to
                // the pool.
                item.KillTweens();
                Entities.Remove(item);
                PoolManager.Pools["CommonPool"].Despawn(item.transform);
            }
        }

        public void SelectThisCat(CatController cat)
        {
            // Every cat is unhighlighted first, so afterwards only the given cat is lit.
            var cats = Entities.OfType<CatController>().ToList();
            cats.ForEach(entity => { entity.EnableHighlight(false); });
            cat.EnableHighlight(true);
        }

        public void SelectThisCat(RectPoint point)
        {
            // The Top-layer entity at the point must be a CatController, because the as cast
            // yields null for any other entity or for an empty point.
            SelectThisCat(SimpleSingleton<EntitiesController>.Instance.GetByPoint(point, MapLayer.Top) as CatController);
        }

        public void DeselectAllCats()
        {
            var cats = Entities.OfType<CatController>().ToList();
            cats.ForEach(entity => { entity.EnableHighlight(false); });
        }

        public void MoveTo(RectPoint point, MapEntity mapEntity)
        {
            mapEntity.point = point;
            mapEntity.transform.position = GridBuilder.map[point];
        }

        public void MoveToOnlyPoint(RectPoint point, MapEntity mapEntity)
        {
            // Only the logical point changes; unlike MoveTo, the transform stays where it is.
            mapEntity.point = point;
        }

        public MapEntity CreateMapEntity(RectPoint point, MapEntity prefab, JsonPuzzleCell cell = null)
        {
            var spawned = PoolManager.Pools["CommonPool"].Spawn(prefab.transform);
            var mapEntity = spawned.GetComponent<MapEntity>();
            // Scale, position and point are set before Init, so Init sees an entity already placed
            // on the grid.
            mapEntity.transform.localScale = GridBuilder.scale;
            mapEntity.transform.position = GridBuilder.map[point];
            mapEntity.point = point;
            mapEntity.Init();
            if (cell != null)
            {
                SetAngle(mapEntity, cell);
            }
            // Nothing here clears the point first, so callers destroy the old entity themselves,
            // as ReplaceWithFixed does.
            Entities.Add(mapEntity);
            return mapEntity;
        }

        private static void SetAngle(MapEntity entity, JsonPuzzleCell cell)
        {
            // Only z changes, and because the vector is a copy it must be written back for the
            // transform to rotate.
            var angle = entity.transform.localEulerAngles;
            angle.z = cell.arrowAngle;
            entity.transform.localEulerAngles = angle;
            entity.UpdateView();
        }

        public void ReplaceWithFixed(RectPoint point)
        {
            DestroyByPoint(point, MapLayer.Top);
            CreateMapEntity(point, Prefabs.Instance.GetByName("FixedCat"));
        }

        public void UpdateAuxArrows()
        {
            var arrows = Entities.Where(entity => entity.Layer == MapLayer.Bg);
            foreach (var arrow in arrows)
            {
                // An arrow shows its auxiliary arrows only while a Top-layer entity stands on its
                // point, and Bg entities that are not ArrowController are skipped.
                var cat = GetByPoint(arrow.point, MapLayer.Top);
                var item = arrow as ArrowController;
                if(item != null)
                {
                    item.EnableAuxArrows(cat != null);
                }
            }
        }
    }
}
