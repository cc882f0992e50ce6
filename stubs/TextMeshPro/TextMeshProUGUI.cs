// Stand-in for TextMesh Pro's TextMeshProUGUI (TMPro): the UI text component; everything it keeps is in TMP_Text.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
