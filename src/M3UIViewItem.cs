/*
 * UI data for a titled entry with plus and minus actions.
 */
using System;
using JetBrains.Annotations;

[UsedImplicitly]
public class M3UIViewItem
{
	[UsedImplicitly]
	public string Title;

	[UsedImplicitly]
	public Action OnPlus;

	[UsedImplicitly]
	public Action OnMinus;
}
