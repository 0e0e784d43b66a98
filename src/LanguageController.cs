/*
 * Holds a static table of UI strings, each stored under a code with a Russian variant and an
 * English variant. GetString finds the code by linear search and picks the variant from the
 * device's system language. An unknown code is returned unchanged, so callers always get a
 * displayable string.
 */
using UnityEngine;
public class LanguageController {
    /// <summary>
    /// One table row: val[0] is Russian and val[1] is used for every other language, so each row
    /// needs both entries.
    /// </summary>
    public class Trans {
        public string code;
        public string[] val;
        public Trans(string code,string[] val) {
            this.code = code;
            this.val = val;
        }
    }
    public static Trans[] translations = new Trans[] {
        new Trans("unity_failed",new string[] { "Не удалось загрузить видео. Проверьте соединение с интернетом","Failed to load the video. Check internet connection" }),
        new Trans("record_failed",new string[] { "Не удалось определить голос","Unable to determine the voice" }),
        new Trans("video",new string[] { "Открыть новый элемент за просмотр рекламы?","Open new element for viewing ads?" }),
        new Trans("yes",new string[] { "Да","Yes" }),
        new Trans("play_now",new string[] { "ИГРАТЬ","PLAY NOW" }),
        new Trans("more_games",new string[] { "ДРУГИЕ ИГРЫ","MORE GAMES" }),
        new Trans("share",new string[] { "Напугай врага! В приложении","Scare the enemy! In app" }),
        new Trans("app_name",new string[] { "Оружие Камера 3D Симулятор","Gun Camera 3D Simulator" }),
        new Trans("saved",new string[] { "Сохранено","Saved" })
    };
    /// <summary>
    /// GetString("yes") returns val[0] on a Russian system and val[1] everywhere else;
    /// GetString("missing") returns "missing". The first matching code wins.
    /// </summary>
    public static string GetString(string s) {
        for (int i = 0; i < translations.Length; i++) {
            if(translations[i].code == s) {
                if(Application.systemLanguage == SystemLanguage.Russian) {
                    return translations[i].val[0];
                } else {
                    return translations[i].val[1];
                }
            }
        }
        return s;
    }
}
