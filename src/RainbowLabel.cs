/*
 * Shows a translated text with each character wrapped in a rich-text colour tag, cycling through
 * the configured colours. Init runs on every enable: it converts the colours to six-digit hex
 * strings, looks up the text by Key, optionally uppercases it, and writes the tagged string to the
 * Text component. SwitchColor redraws the same pattern every 0.1 s with the starting colour
 * shifted by one.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

public class RainbowLabel : MonoBehaviour {

    public Color[] colors;
    public string Key;
    public bool toUpper;
    
    string[] hexa;
    int start_i;
    Text label;
    IEnumerator routine;

    void Init()
    {
        this.hexa = new string[colors.Length];
        for (int i = 0; i < this.colors.Length; i++)
            this.hexa[i] = this.RGBToHexa(this.colors[i]);

        this.label = GetComponent<Text>();
        string s = TextManager.translate[this.Key];
        if (this.toUpper) s = s.ToUpper();

        char[] chars = s.ToCharArray();
        s = string.Empty;

        for (int i = 0; i < chars.Length; i++)
            s += "<color=#" + this.hexa[i % this.colors.Length] + ">" + chars[i] + "</color>";

        this.label.text = s;
    }

    void OnDisable()
    {
    }

    void OnEnable()
    {
        this.Init();
    }

    IEnumerator SwitchColor(char[] c)
    {
        while (true)
        {
            // Shifts the start index back by one with wraparound, so the colours appear to move
            // along the text each tick.
            start_i = start_i == 0 ? colors.Length - 1 : start_i - 1;
            yield return new WaitForSeconds(0.1f);

            string res = string.Empty;
            for (int i = 0; i < c.Length; i++)
                res += "<color=#" + this.hexa[(i + start_i) % colors.Length] + ">" + c[i] + "</color>";

            label.text = res;
        }
    }

    /// <summary>
    /// Scales each channel to 0–255 and splits it into two hex digits, e.g. r=0.5 gives 127.5, so 7
    /// and 15, written "7F".
    /// </summary>
    string RGBToHexa(Color _c)
    {
        string s = string.Empty;

        s += GetLetter(Mathf.FloorToInt((_c.r * 255) / 16));
        s += GetLetter(Mathf.FloorToInt((_c.r * 255) % 16));
        s += GetLetter(Mathf.FloorToInt((_c.g * 255) / 16));
        s += GetLetter(Mathf.FloorToInt((_c.g * 255) % 16));
        s += GetLetter(Mathf.FloorToInt((_c.b * 255) / 16));
        s += GetLetter(Mathf.FloorToInt((_c.b * 255) % 16));

        return s;
    }

    string GetLetter(int i)
    {
        // Expects 0–15, the range RGBToHexa produces; 10–15 become A–F.
        if (i <= 9) return "" + i;
        string s = string.Empty;
        switch (i)
        {
            case 10: s = "A"; break;
            case 11: s = "B"; break;
            case 12: s = "C"; break;
            case 13: s = "D"; break;
            case 14: s = "E"; break;
            case 15: s = "F"; break;
        }

        return s;
    }
}
