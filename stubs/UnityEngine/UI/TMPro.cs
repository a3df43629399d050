// Engine stand-in (TMPro, TextMesh Pro): the UI text component, holding its text.
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        [UnityEngine.SerializeField] private string _text = "";
        public virtual string text { get => _text; set => _text = value ?? ""; }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
