/*
 * UI data for a mechanic entry (title, sprite, removal action) and its value rows, each with less
 * and more actions.
 */
using System;
using Assets.TK2DEasyBinding;
using JetBrains.Annotations;

[UsedImplicitly]
public class M3UIMechanicViewItem
{
	public string Title;
	public string Sprite;
	public System.Collections.Generic.List<M3UIValueItem> Items;
	public Action Remove;

}

public class M3UIValueItem
{
	public string Title;
	public int Value;
	public Action OnLess;
	public Action OnMore;

}
