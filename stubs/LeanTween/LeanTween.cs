// Stand-in for LeanTween: the game starts no LeanTween tweens (it animates with DOTween), so
// cancelAll has none to cancel.
public class LeanTween
{
    public static void cancelAll(bool callComplete)
    {
    }
}
