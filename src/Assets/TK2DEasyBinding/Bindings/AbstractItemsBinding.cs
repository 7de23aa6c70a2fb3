/*
 * Lays out rows spawned from a prefab as children of this transform, one per data item, and keeps
 * them placed in a single line, a grid, or a stack of differently sized rows. Set clears the list
 * and calls InsertItem for each item, which spawns a row, pushes each public field of the item to
 * the row's bindings by name, and records it in ItemBindings. After every insert or removal, all
 * rows are renamed and moved to the position worked out from their index. Inserts also grow the
 * scrollable area and recentre the list around InitialPosition. Subclasses supply the prefab, the
 * item width and height, and the scroll-area hooks.
 */
namespace Assets.TK2DEasyBinding.Bindings
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using Core;
    using UnityEngine;

    public abstract class AbstractItemsBinding : tk2dBinding, IItemsBinding
    {
        /// <summary>
        /// The order of this list is the display order: the binding at index i belongs to the child
        /// named i, which sits at GetItemPosition(i).
        /// </summary>
        private readonly List<tk2dItemBinding> itemBindings = new List<tk2dItemBinding>();

        /// <summary>
        /// When set, Spawner takes the place of Instantiate(Prefab) and Despawner takes the place
        /// of Destroy, so rows can come from a pool and go back to it; each one can be left null on
        /// its own.
        /// </summary>
        public Func<GameObject> Spawner { get; set; }
        public Action<Transform> Despawner { get; set; }

        public List<tk2dItemBinding> ItemBindings
        {
            get { return itemBindings; }
        }

        private Vector3? initialPosition;

        /// <summary>
        /// The list's local position before its first alignment: each alignment shifts it from there,
        /// not from where the last one left it.
        /// </summary>
        public Vector3 InitialPosition
        {
            get
            {
                if (initialPosition == null) initialPosition = transform.localPosition;
                return initialPosition.Value;
            }
        }

        /// <summary>
        /// Step between items along the main axis, worked out for the current item count.
        /// </summary>
        public float Side { get { return CalcSide(ItemBindings.Count); } }

        /// <summary>
        /// Example: horizontal, ItemWidth 100 and Interval 10 give side 110. With MaxTotalWidth
        /// 500, six items need 660, which is more than 500, so the side becomes 500/6 ≈ 83.3 and
        /// the rows overlap. Four items need 440, so the side stays 110.
        /// </summary>
        private float CalcSide(int itemsCount) 
        { 
            var side = (IsHorizontal ? ItemWidth : ItemHeight) + Interval; 

            if (IsSideCanChange)
            {
                var totalWidth = itemsCount*side;
                if (totalWidth > MaxTotalWidth)
                {
                    return (float)MaxTotalWidth / itemsCount;
                }
            }
            
            return side; 
        }

        /// <summary>
        /// Length of the content along the scroll direction. With SizeVariable it sums each row's
        /// measured height. In a horizontal grid it rounds the row count up: 7 items in 3 columns
        /// give 2 + 1 = 3 rows times Side2. Otherwise it is Side times the count.
        /// </summary>
        protected float ContentLength()
        {
            if (SizeVariable)
            {
                return ItemBindings.Sum(binding => binding.Size.y);
            }
            if (MaxColumns > 0 && IsHorizontal)
            {
                var numberOfRows = ItemBindings.Count / MaxColumns + (ItemBindings.Count % MaxColumns > 0 ? 1 : 0);
                return numberOfRows * Side2;
            }
            return Side * ItemBindings.Count;
        }

        /// <summary>
        /// Rows are squeezed together only in horizontal lists with a nonzero MaxTotalWidth.
        /// </summary>
        private bool IsSideCanChange
        {
            get { return MaxTotalWidth != 0 && IsHorizontal; }
        }

        /// <summary>
        /// Step along the cross axis, used between the rows of a grid.
        /// </summary>
        public float Side2
        {
            get { return (IsHorizontal ? ItemHeight : ItemWidth) + Interval; }
        }

        /// <summary>
        /// Interval is added to every item's size. MaxColumns 0 means a single line, and
        /// MaxTotalWidth 0 turns the squeezing off.
        /// </summary>
        public float Interval;
        public bool IsHorizontal;
        public bool IsCentered;
        public int MaxColumns;
        public int MaxTotalWidth;
        public bool SizeVariable;

        public override void Init()
        {
        }

        /// <summary>
        /// Editor menu action that places children by their sibling index. It stops at the first
        /// child that has no tk2dUILayout, so later children are not moved.
        /// </summary>
        [ContextMenu("Execute")]
        public void Reposition()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                tk2dUILayout layout = child.GetComponent<tk2dUILayout>();
                if (layout == null)
                {
                    Debug.LogError(child.name + " doesn't have tk2dUILayout component!");
                    return;
                }
                SetItemPosition(layout.gameObject, i);
            }
        }

        /// <summary>
        /// A bare object has no public fields, so the new row gets no values; this only checks the
        /// layout.
        /// </summary>
        [ContextMenu("Add 1")]
        public void AddOne()
        {
            InsertItem(ItemBindings.Count, new object(), null);
        }

        /// <summary>
        /// Lets the caller decide how the row reaches its spot; the two-argument overload simply
        /// sets localPosition.
        /// </summary>
        private void SetItemPosition(GameObject layout, int i, Action<GameObject, Vector3> setPositionAction)
        {
            Vector3 position = GetItemPosition(i);
            setPositionAction(layout, position);
        }

        private void SetItemPosition(GameObject layout, int i)
        {
            SetItemPosition(layout, i, SetStaticItemPosition);
        }

        private void SetStaticItemPosition(GameObject layout, Vector3 position)
        {
            layout.transform.localPosition = position;
        }

        private Vector3 GetItemPosition(int i)
        {
            return GetItemPosition(i, Side);
        }

        /// <summary>
        /// z is -1 by default. While squeezing it is 0, -2, -4… by index, so rows that overlap each
        /// have their own depth. In a grid with MaxColumns 3, i = 7 gives column 1 and row 2:
        /// horizontal puts it at (side, -2·Side2), and vertical swaps the axes.
        /// </summary>
        private Vector3 GetItemPosition(int i, float side)
        {
            var z = -1f;
            if (IsSideCanChange)
            {
                z = -2f * i;
            }

            if (SizeVariable)
            {
                // Stacks downward by the sum of the measured heights of the first i rows. Interval
                // and orientation are not used here.
                float totalHeight = ItemBindings.Take(i).Sum(binding => binding.Size.y);
                return new Vector3(0, -totalHeight, z);
            }
            
            if (MaxColumns == 0)
            {
                float s = side*i;
                
                return IsHorizontal ? new Vector3(s, 0, z) : new Vector3(0, -s, z);
            }

            var x = i % MaxColumns;
            var y = i / MaxColumns;

            var s1 = side*x;
            var s2 = Side2*y;
            return IsHorizontal ? new Vector3(s1, -s2, z) : new Vector3(s2, -s1, z);
        }

        //Add / remove
        public override void Set(object value)
        {
            // Replaces the whole list. value must be an IEnumerable; every existing row is
            // despawned first, then the items are appended in order.
            RemoveAll();

            IEnumerable items = (IEnumerable)value;
            foreach (var item in items)
            {
                InsertItem(ItemBindings.Count, item, null);
            }
        }

        public void UpdateAlignment(Action<Transform, Vector3> setPositionAction, int total)
        {
            // total is the item count to centre for, and 0 means the current count. Count minus
            // one is the number of gaps, e.g. 5 items give 4.
            var index = (total == 0 ? ItemBindings.Count : total) - 1;
            if (NeedsAlignment)
            {
                var res = PositionAlignment(InitialPosition, index, Side);
                setPositionAction(transform, res);
            }
        }

        public void UpdateAlignment(int total = 0)
        {
            UpdateAlignment(SetStaticTransformPosition, total);
        }

        private void SetStaticTransformPosition(Transform tr, Vector3 position)
        {
            tr.localPosition = position;
        }

        bool NeedsAlignment
        {
            get
            {
                return IsCentered;
            }
        }

        /// <summary>
        /// After the row is despawned and dropped, the remaining rows are renamed and moved so the
        /// indices close the gap. The scroll length and the centring are not updated here.
        /// </summary>
        public void RemoveItemBindingByItem(object item)
        {
            var i = IndexOfItem(item);
            var itemBinding = itemBindings[i];

            DestroyTransform(itemBinding.GameObject.transform);

            itemBindings.RemoveAt(i);

            UpdateItemsPositions();
        }

        /// <summary>
        /// Looks the row up by its child name, which SetItemsPositions keeps equal to its index,
        /// and snaps it back to its computed spot.
        /// </summary>
        public void RestoreItemPosition(object item)
        {
            var index = IndexOfItem(item);
            SetItemPosition(transform.Find(index.ToString()).gameObject, index);
        }

        public Vector3 GetItemLocalPosition(object item)
        {
            var index = IndexOfItem(item);
            return GetItemPosition(index);
        }

        /// <summary>
        /// Where item index would be if the list held numberOfItems items, using that count's side
        /// and centring, without touching any rows. InitialPosition is in the parent's space, so
        /// the parent turns it into world space.
        /// </summary>
        public Vector3 GetVirtualItemGlobalPosition(int index, int numberOfItems)
        {
            var total = numberOfItems - 1;
            var position = PositionAlignment(InitialPosition, total, CalcSide(numberOfItems)) + GetItemPosition(index, CalcSide(numberOfItems));
            return transform.parent == null ? position : transform.parent.TransformPoint(position);
        }

        public Vector3 GetItemGlobalPosition(object item)
        {
            // Row positions are local to the list, so this transform converts them.
            return transform.TransformPoint(GetItemLocalPosition(item));
        }

        public GameObject GetItemObject(object item)
        {
            var index = IndexOfItem(item);
            return index < 0 ? null : itemBindings[index].GameObject.gameObject;
        }

        public int IndexOfItem(object item)
        {
            // Matches stored items with Equals and gives the index of the first match, or -1 when
            // no item matches.
            return itemBindings.IndexOf(itemBindings.Find(binding => binding.Item.Equals(item)));
        }

        public object FindItem(Func<object, bool> func)
        {
            var result = itemBindings.Find(binding => func(binding.Item));
            return result.Item;
        }

        /// <summary>
        /// The handler gets the row's bindings before any field values are pushed. The new row
        /// shifts later rows up by one index, and the full reposition renames and moves them all.
        /// total is handed to UpdateAlignment.
        /// </summary>
        public tk2dItemBinding InsertItem(int index, object item, Action<AllBindings> handler = null, int total = 0)
        {
            var fields = item.GetType().GetFields();
            var gameObject = Spawner != null ? Spawner() : Instantiate(Prefab);
            var rowBindings = new AllBindings();
            rowBindings.SetUp(gameObject.gameObject);

            if (handler != null)
            {
                handler(rowBindings);
            }

            // Type.GetFields() returns the public fields, and each one's value goes to the binding
            // with the same name.
            fields.ToList().ForEach(info => rowBindings.SetAll(info.Name, info.GetValue(item)));

            gameObject.transform.SetParent(transform);
            // SetParent keeps the world transform by default, which can change the local scale, so
            // the scale is reset after parenting.
            gameObject.transform.localScale = Vector3.one;

            var binding = new tk2dItemBinding
            {
                Bindings = rowBindings, 
                Item = item, 
                GameObject = gameObject.GetComponent<tk2dUILayout>()
            };
            ItemBindings.Insert(index, binding);
            SetItemPosition(gameObject.gameObject, index);
            IncScrollableAreaLength();
            UpdateItemsPositions();
            
            gameObject.name = index.ToString();
            
            UpdateItemsPositions();

            UpdateAlignment(total);

            return binding;
        }

        /// <summary>
        /// Despawns every row and empties the list in one pass, without the per-row repositioning
        /// that Set's removal does.
        /// </summary>
        public void Clear()
        {
            ResetScrollableArea();
            for (int i = 0; i < ItemBindings.Count; i++)
            {
                DestroyTransform(ItemBindings[i].GameObject.transform);
            }
            ItemBindings.Clear();
        }

        /// <summary>
        /// Called after each insert, so the scroll length follows the row count.
        /// </summary>
        protected abstract void IncScrollableAreaLength();

        protected abstract void ResetScrollableArea();
        
        /// <param name="setPositionAction"></param>
        /// <param name="endIndex">Exclusion</param>
        public void UpdateItemsPositions(Action<GameObject, Vector3> setPositionAction, int endIndex)
        {
            // -1 means all rows; otherwise rows from 0 up to endIndex - 1 are handled, e.g. 3
            // handles 0, 1 and 2.
            var index = endIndex == -1 ? itemBindings.Count : endIndex;
            SetItemsPositions(0, index, setPositionAction);
        }

        private void RemoveAll()
        {
            // Works from a copy because each removal changes itemBindings.
            var copy = ItemBindings.Select(binding => binding.Item).ToList();
            copy.ForEach(RemoveItemBindingByItem);
        }

        protected abstract float ItemWidth { get; }

        protected abstract float ItemHeight { get; }

        /// <summary>
        /// Moves the start back by half of side times the gap count, so the line through the item
        /// origins is centred on initPos. Example: side 110 and 5 items (count 4) give x - 220; the
        /// items then span 0 to 440, centred on the original x.
        /// </summary>
        private Vector3 PositionAlignment(Vector3 initPos, int count, float side)
        {
            if (!NeedsAlignment)
            {
                return initPos;
            }

            if (IsHorizontal)
            {
                return new Vector3(initPos.x - side * count / 2, initPos.y, initPos.z);
            }

            // A column grows downward, so it moves up instead.
            return new Vector3(initPos.x, initPos.y + side * count / 2, initPos.z);
        }

        //Re-Position
        private void UpdateItemsPositions()
        {
            UpdateItemsPositions(SetStaticItemPosition, -1);
        }

        private void SetItemsPositions(int startIndex, int endIndex, Action<GameObject, Vector3> setPositionAction)
        {
            for (var i = startIndex; i < endIndex; i++)
            {
                var binding = itemBindings[i];
                var layout = binding.GameObject;
                // The names are what transform.Find uses in RestoreItemPosition and RemoveAt.
                layout.name = i.ToString();
                SetItemPosition(layout.gameObject, i, setPositionAction);
            }
        }

        /// <summary>
        /// Removes the child named number, then moves each higher-numbered child down by one index
        /// and renames it.
        /// </summary>
        private void RemoveAt(int number)
        {
            int count = transform.childCount;
            DestroyTransform(transform.Find(number.ToString()));
            
            for (int i = number; i < (count - 1); i++)
            {
                Transform child = transform.Find((i + 1).ToString());
                SetItemPosition(child.gameObject, i);
                child.name = i.ToString();
            }
        }

        public abstract GameObject Prefab { get; }

        /// <summary>
        /// Hands the row to Despawner when one is set; otherwise it destroys the row's GameObject.
        /// </summary>
        private void DestroyTransform(Transform t)
        {
            if (Despawner != null)
            {
                Despawner(t);
            }
            else
            {
                Destroy(t.gameObject);
            }
        }
    }
}
