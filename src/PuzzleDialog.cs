/// <summary>
/// Static object fields for a puzzle dialog's visibility, closing and opening.
/// </summary>
public class PuzzleDialog
{
	public static object IsVisible;

	public static object Close;

	public static object Open;
}
