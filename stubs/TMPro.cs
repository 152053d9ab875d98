// Stand-in for TextMeshPro (TMPro): text components that hold their text.
using UnityEngine;

namespace TMPro {
    public class TMP_Text : Component {
        public string text = "";

        public void SetText(string sourceText) {
            text = sourceText;
        }
    }

    public class TextMeshPro : TMP_Text { }

    public class TextMeshProUGUI : TMP_Text { }
}
