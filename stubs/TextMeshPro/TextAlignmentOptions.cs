// Stand-in for TextMesh Pro's TextAlignmentOptions: the text alignments the game uses.
namespace TMPro
{
    public enum TextAlignmentOptions
    {
        Center
    }
}
