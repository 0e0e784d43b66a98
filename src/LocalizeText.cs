/*
 * On Russian systems, sets the Text component to text_ru, turning NEWLINE markers into line
 * breaks.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizeText : MonoBehaviour {
    public string text_ru;
    private void Awake() {
        if(Application.systemLanguage == SystemLanguage.Russian)
            GetComponent<Text>().text = text_ru.Replace("NEWLINE","\n");
    }
}
