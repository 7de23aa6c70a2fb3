/*
 * Plain data for the shop screen. ShopView's static fields act only as binding keys: handlers name
 * them inside lambdas such as () => ShopView.Hints. ShopViewItem holds one displayed row, and
 * ShopViewItemData holds one catalogue entry.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.View
{
    public class ShopView
    {
        public static object IsVisible;
        public static object Click;
        public static object Back;
        public static object Items;
        public static object Hints;
        public static object Coins;
    }
    
    public class ShopViewItem
    {
        public Color Color;
        public bool IsSpecialOffer;
        public string ButtonText;
        public bool IsAvailable;
        public string Hints;
        public string Coins;
        public Action Click;
        public string Sprite;
        public string ButtonSprite;
        public bool IsShining;
    }
    
    public class ShopViewItemData
    {
        public string skuId;
        public string dummyPrice;
        /// <summary>
        /// values[0] is the number of hints granted and values[1] the number of coins; an empty
        /// skuId marks the free entry.
        /// </summary>
        public int[] values;
        public string sprite;
        public bool isSpecial;
    }
}
