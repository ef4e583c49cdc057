// Stand-in for TextMeshPro (TMPro): only the members that src/ and the example call. Texts hold
// their string and colour; an input field takes typed characters through its validator.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        public string text { get; set; } = string.Empty;
        public Color color { get; set; } = Color.white;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public abstract class TMP_InputValidator
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }

    public class TMP_InputField : MonoBehaviour
    {
        public string text { get; set; } = string.Empty;
        public TMP_InputValidator inputValidator { get; set; }

        /// <summary>
        /// One typed character at the end of the text: the validator decides what is kept, and
        /// without one it is appended.
        /// </summary>
        public void Append(char input)
        {
            if (inputValidator == null)
            {
                text += input;
                return;
            }
            string validated = text;
            int pos = validated.Length;
            inputValidator.Validate(ref validated, ref pos, input);
            text = validated;
        }
    }
}
