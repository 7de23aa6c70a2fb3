/*
 * UI data for one button: its title and click action.
 */
using System;
using JetBrains.Annotations;

[UsedImplicitly]
public class M3UIButtonViewItem
{
	[UsedImplicitly]
	public string Title;

	[UsedImplicitly]
	public Action OnClick;
}
