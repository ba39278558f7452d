// Stand-in for TextMesh Pro: TMPro.TextMeshProUGUI, the UI text component.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
