/*
 * Accepts typed digits 0 to 9 by appending them and moving the caret on by one; any other
 * character returns char 0 and leaves text and caret unchanged.
 */
using System;


namespace TMPro
{
    [Serializable]
    public class TMP_DigitValidator : TMP_InputValidator
    {
        public override char Validate(ref string text, ref int pos, char ch)
        {
            if (ch >= '0' && ch <= '9')
            {
                text += ch;
                pos += 1;
                return ch;
            }

            return (char)0;
        }
    }
}
