/*
 * Substitutes placeholders in a Text every frame, in the editor as well. Each toReplace[a] becomes
 * replaceBy[a], which is looked up in the translation table when it holds "res_" or "app_name".
 * Pairs past the end of the shorter array are ignored.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ReplaceText : MonoBehaviour
{
    Text _t;
    Text t
    {
        get
        {
            if (_t == null)
                _t = GetComponent<Text>();
            return _t;
        }
    }

    public string[] toReplace;
    public string[] replaceBy;

    void Update()
    {
        for (int a = 0; a < toReplace.Length; a++)
        {
            if (a >= replaceBy.Length)
                return;
            if (replaceBy[a].Contains("res_"))
                t.text = t.text.Replace(toReplace[a], TextManager.translate[replaceBy[a]]);
            else if (replaceBy[a].Contains("app_name"))
                t.text = t.text.Replace(toReplace[a], TextManager.translate["app_name"]);
            else
                t.text = t.text.Replace(toReplace[a], replaceBy[a]);
        }
    }
}
