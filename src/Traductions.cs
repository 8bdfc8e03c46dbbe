using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace DvergrLightControl
{
    /// <summary>
    /// Texts and culture codes are looked up by the language's position in Langues. Langues,
    /// Cultures and every array in Textes must keep the same order and length.
    /// </summary>
    internal static class Traductions
    {
        /// <summary>
        /// Toutes les langues de Valheim, dans l'ordre du jeu.
        /// </summary>
        internal static readonly string[] Langues =
        {
            "English", "Swedish", "French", "Italian", "German", "Spanish", "Russian", "Romanian", "Bulgarian",
            "Macedonian", "Finnish", "Danish", "Norwegian", "Icelandic", "Turkish", "Lithuanian", "Czech",
            "Hungarian", "Slovak", "Polish", "Dutch", "Portuguese_European", "Portuguese_Brazilian", "Chinese",
            "Chinese_Trad", "Japanese", "Korean", "Hindi", "Thai", "Abenaki", "Croatian", "Georgian", "Greek",
            "Serbian", "Ukrainian", "Latvian"
        };

        /// <summary>Le code de culture de chaque langue de <see cref="Langues"/>, pour écrire les chiffres à la bonne manière du pays.</summary>
        private static readonly string[] Cultures =
        {
            "en-US", "sv-SE", "fr-FR", "it-IT", "de-DE", "es-ES", "ru-RU", "ro-RO", "bg-BG",
            "mk-MK", "fi-FI", "da-DK", "nb-NO", "is-IS", "tr-TR", "lt-LT", "cs-CZ",
            "hu-HU", "sk-SK", "pl-PL", "nl-NL", "pt-PT", "pt-BR", "zh-CN",
            "zh-TW", "ja-JP", "ko-KR", "hi-IN", "th-TH", "en-US", "hr-HR", "ka-GE", "el-GR",
            "sr-Latn-RS", "uk-UA", "lv-LV"
        };

        /// <summary>
        /// Each array holds one entry per language, in Langues order. Index 0 is English and is the
        /// fallback for every other entry. A null entry, as for Abenaki, shows the English text.
        /// </summary>
        internal static readonly Dictionary<string, string[]> Textes = new Dictionary<string, string[]>
        {
            ["allume"] = new[]
            {
                /* English   */ "Dverger Circlet: on",
                /* Swedish   */ "Dvärgadiadem: på",
                /* French    */ "Diadème de dverger : allumé",
                /* Italian   */ "Diadema di Dverger: acceso",
                /* German    */ "Dverger-Reif: an",
                /* Spanish   */ "Diadema de Dverger: encendida",
                /* Russian   */ "Венец Двергов: включён",
                /* Romanian  */ "Coroniță Dverger: pornită",
                /* Bulgarian */ "Двергски челник: включен",
                /* Macedon.  */ "Двергерска дијадема: вклучена",
                /* Finnish   */ "Dverger-koru: päällä",
                /* Danish    */ "Dvergerdiadem: tændt",
                /* Norwegian */ "Dvergdiadem: på",
                /* Icelandic */ "Dvergahringur: kveikt",
                /* Turkish   */ "Dverger tacı: açık",
                /* Lithuan.  */ "Nykštukų šalmas: įjungtas",
                /* Czech     */ "Trpasličí kroužek: zapnuto",
                /* Hungarian */ "Dverger fejdísz: be",
                /* Slovak    */ "Trpasličí diadém: zapnutý",
                /* Polish    */ "Diadem Dvergera: włączony",
                /* Dutch     */ "Dvergerdiadeem: aan",
                /* Port. PT  */ "Diadema Dverger: ligado",
                /* Port. BR  */ "Argola Dverger: ligada",
                /* Chinese   */ "矮人光环：开启",
                /* Chinese T */ "矮人頭環：開啟",
                /* Japanese  */ "ドヴェルガーのサークレット：オン",
                /* Korean    */ "드베르그 관: 켜짐",
                /* Hindi     */ "ड्वेर्गर मुकुट: चालू",
                /* Thai      */ "มงกุฎหินเวทย์: เปิด",
                /* Abenaki   */ null,
                /* Croatian  */ "Dvergerska dijadema: uključena",
                /* Georgian  */ "დვარფების გვირგვინი: ჩართულია",
                /* Greek     */ "Διάδημα Dverger: αναμμένο",
                /* Serbian   */ "Dvergerski dijadem: uključen",
                /* Ukrainian */ "Дворфський вінець: увімкнено",
                /* Latvian   */ "Dvergera diadēma: ieslēgta"
            },
            ["eteint"] = new[]
            {
                /* English   */ "Dverger Circlet: off",
                /* Swedish   */ "Dvärgadiadem: av",
                /* French    */ "Diadème de dverger : éteint",
                /* Italian   */ "Diadema di Dverger: spento",
                /* German    */ "Dverger-Reif: aus",
                /* Spanish   */ "Diadema de Dverger: apagada",
                /* Russian   */ "Венец Двергов: выключен",
                /* Romanian  */ "Coroniță Dverger: oprită",
                /* Bulgarian */ "Двергски челник: изключен",
                /* Macedon.  */ "Двергерска дијадема: исклучена",
                /* Finnish   */ "Dverger-koru: pois",
                /* Danish    */ "Dvergerdiadem: slukket",
                /* Norwegian */ "Dvergdiadem: av",
                /* Icelandic */ "Dvergahringur: slökkt",
                /* Turkish   */ "Dverger tacı: kapalı",
                /* Lithuan.  */ "Nykštukų šalmas: išjungtas",
                /* Czech     */ "Trpasličí kroužek: vypnuto",
                /* Hungarian */ "Dverger fejdísz: ki",
                /* Slovak    */ "Trpasličí diadém: vypnutý",
                /* Polish    */ "Diadem Dvergera: wyłączony",
                /* Dutch     */ "Dvergerdiadeem: uit",
                /* Port. PT  */ "Diadema Dverger: desligado",
                /* Port. BR  */ "Argola Dverger: desligada",
                /* Chinese   */ "矮人光环：关闭",
                /* Chinese T */ "矮人頭環：關閉",
                /* Japanese  */ "ドヴェルガーのサークレット：オフ",
                /* Korean    */ "드베르그 관: 꺼짐",
                /* Hindi     */ "ड्वेर्गर मुकुट: बंद",
                /* Thai      */ "มงกุฎหินเวทย์: ปิด",
                /* Abenaki   */ null,
                /* Croatian  */ "Dvergerska dijadema: isključena",
                /* Georgian  */ "დვარფების გვირგვინი: გამორთულია",
                /* Greek     */ "Διάδημα Dverger: σβηστό",
                /* Serbian   */ "Dvergerski dijadem: isključen",
                /* Ukrainian */ "Дворфський вінець: вимкнено",
                /* Latvian   */ "Dvergera diadēma: izslēgta"
            },
            ["nuit"] = new[]
            {
                /* English   */ "Dverger Circlet: night mode (on)",
                /* Swedish   */ "Dvärgadiadem: nattläge (på)",
                /* French    */ "Diadème de dverger : mode nuit (allumé)",
                /* Italian   */ "Diadema di Dverger: modalità notte (acceso)",
                /* German    */ "Dverger-Reif: Nachtmodus (an)",
                /* Spanish   */ "Diadema de Dverger: modo noche (encendida)",
                /* Russian   */ "Венец Двергов: ночной режим (включён)",
                /* Romanian  */ "Coroniță Dverger: mod noapte (pornită)",
                /* Bulgarian */ "Двергски челник: нощен режим (включен)",
                /* Macedon.  */ "Двергерска дијадема: ноќен режим (вклучена)",
                /* Finnish   */ "Dverger-koru: yötila (päällä)",
                /* Danish    */ "Dvergerdiadem: nattilstand (tændt)",
                /* Norwegian */ "Dvergdiadem: nattmodus (på)",
                /* Icelandic */ "Dvergahringur: næturstilling (kveikt)",
                /* Turkish   */ "Dverger tacı: gece modu (açık)",
                /* Lithuan.  */ "Nykštukų šalmas: nakties režimas (įjungtas)",
                /* Czech     */ "Trpasličí kroužek: noční režim (zapnuto)",
                /* Hungarian */ "Dverger fejdísz: éjszakai mód (be)",
                /* Slovak    */ "Trpasličí diadém: nočný režim (zapnutý)",
                /* Polish    */ "Diadem Dvergera: tryb nocny (włączony)",
                /* Dutch     */ "Dvergerdiadeem: nachtmodus (aan)",
                /* Port. PT  */ "Diadema Dverger: modo noturno (ligado)",
                /* Port. BR  */ "Argola Dverger: modo noturno (ligada)",
                /* Chinese   */ "矮人光环：夜间模式（开启）",
                /* Chinese T */ "矮人頭環：夜間模式（開啟）",
                /* Japanese  */ "ドヴェルガーのサークレット：夜モード（オン）",
                /* Korean    */ "드베르그 관: 야간 모드 (켜짐)",
                /* Hindi     */ "ड्वेर्गर मुकुट: रात मोड (चालू)",
                /* Thai      */ "มงกุฎหินเวทย์: โหมดกลางคืน (เปิด)",
                /* Abenaki   */ null,
                /* Croatian  */ "Dvergerska dijadema: noćni način (uključena)",
                /* Georgian  */ "დვარფების გვირგვინი: ღამის რეჟიმი (ჩართულია)",
                /* Greek     */ "Διάδημα Dverger: νυχτερινή λειτουργία (αναμμένο)",
                /* Serbian   */ "Dvergerski dijadem: noćni režim (uključen)",
                /* Ukrainian */ "Дворфський вінець: нічний режим (увімкнено)",
                /* Latvian   */ "Dvergera diadēma: nakts režīms (ieslēgta)"
            },
            ["jour"] = new[]
            {
                /* English   */ "Dverger Circlet: day mode (off)",
                /* Swedish   */ "Dvärgadiadem: dagläge (av)",
                /* French    */ "Diadème de dverger : mode jour (éteint)",
                /* Italian   */ "Diadema di Dverger: modalità giorno (spento)",
                /* German    */ "Dverger-Reif: Tagmodus (aus)",
                /* Spanish   */ "Diadema de Dverger: modo día (apagada)",
                /* Russian   */ "Венец Двергов: дневной режим (выключен)",
                /* Romanian  */ "Coroniță Dverger: mod zi (oprită)",
                /* Bulgarian */ "Двергски челник: дневен режим (изключен)",
                /* Macedon.  */ "Двергерска дијадема: дневен режим (исклучена)",
                /* Finnish   */ "Dverger-koru: päivätila (pois)",
                /* Danish    */ "Dvergerdiadem: dagtilstand (slukket)",
                /* Norwegian */ "Dvergdiadem: dagmodus (av)",
                /* Icelandic */ "Dvergahringur: dagstilling (slökkt)",
                /* Turkish   */ "Dverger tacı: gündüz modu (kapalı)",
                /* Lithuan.  */ "Nykštukų šalmas: dienos režimas (išjungtas)",
                /* Czech     */ "Trpasličí kroužek: denní režim (vypnuto)",
                /* Hungarian */ "Dverger fejdísz: nappali mód (ki)",
                /* Slovak    */ "Trpasličí diadém: denný režim (vypnutý)",
                /* Polish    */ "Diadem Dvergera: tryb dzienny (wyłączony)",
                /* Dutch     */ "Dvergerdiadeem: dagmodus (uit)",
                /* Port. PT  */ "Diadema Dverger: modo diurno (desligado)",
                /* Port. BR  */ "Argola Dverger: modo diurno (desligada)",
                /* Chinese   */ "矮人光环：日间模式（关闭）",
                /* Chinese T */ "矮人頭環：日間模式（關閉）",
                /* Japanese  */ "ドヴェルガーのサークレット：昼モード（オフ）",
                /* Korean    */ "드베르그 관: 주간 모드 (꺼짐)",
                /* Hindi     */ "ड्वेर्गर मुकुट: दिन मोड (बंद)",
                /* Thai      */ "มงกุฎหินเวทย์: โหมดกลางวัน (ปิด)",
                /* Abenaki   */ null,
                /* Croatian  */ "Dvergerska dijadema: dnevni način (isključena)",
                /* Georgian  */ "დვარფების გვირგვინი: დღის რეჟიმი (გამორთულია)",
                /* Greek     */ "Διάδημα Dverger: ημερήσια λειτουργία (σβηστό)",
                /* Serbian   */ "Dvergerski dijadem: dnevni režim (isključen)",
                /* Ukrainian */ "Дворфський вінець: денний режим (вимкнено)",
                /* Latvian   */ "Dvergera diadēma: dienas režīms (izslēgta)"
            }
        };

        // --- Lecture directe, sans toucher à la base de traduction du jeu ---
        // Le choix de la langue vit dans la langue active de Valheim, que le notice ne modifie en aucune façon.

        private static readonly FieldInfo TraductionDuJeu = typeof(Localization).GetField(
            "m_instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
        /// <summary>
        /// Once set, it stays true for the session, and the reflection read is skipped from then
        /// on.
        /// </summary>
        private static bool jeuPret;

        /// <summary>La langue du jeu en cours, sans que le notice ne la porte ni ne l'impose.</summary>
        internal static string LangueDuJeu
        {
            // Any exception from the reflection read or from the game's Localization ends in
            // "English", so a notice never fails because of the language lookup.
            get
            {
                try
                {
                    // The m_instance field is read by reflection. The public instance accessor
                    // could create the game's localization too early, and reflection avoids
                    // touching it.
                    if (!jeuPret)
                    {
                        // Tant que la traduction du jeu n'est pas encore créée, la langue se lit dans les préférences.
                        if (TraductionDuJeu != null && TraductionDuJeu.GetValue(null) == null)
                            return PlayerPrefs.GetString("language", "English");
                        // Also reached when the field is not found, so later reads go straight to
                        // Localization.instance.
                        jeuPret = true;
                    }
                    // Returns the name the game selected, which is then matched exactly against
                    // the Langues entries.
                    return Localization.instance.GetSelectedLanguage();
                }
                catch (Exception)
                {
                    // Matches index 0 of every text array, so the notice shows in English.
                    return "English"; // Anglais définitif si le jeu change encore son code
                }
            }
        }
        /// <summary>
        /// The optional language lets a caller force a language. Null means the game's current
        /// language.
        /// </summary>
        internal static string Texte(string cle, string langue = null)
        {
            // An unknown key returns the key itself, for example Texte("absent") gives "absent".
            if (!Textes.TryGetValue(cle, out string[] valeurs))
                return cle; // L'identifiant du texte plutôt qu'un écran laissé vide

            // Index examples: "French" gives 2 and the French text. "Abenaki" gives 29, whose
            // entry is null, so the English text is used. An unknown name gives -1, which also
            // falls back to English.
            int rang = Array.IndexOf(Langues, langue ?? LangueDuJeu);
            // La langue absente ou sans texte garde le texte en anglais.
            return rang > 0 && rang < valeurs.Length && !string.IsNullOrEmpty(valeurs[rang])
                ? valeurs[rang] : valeurs[0];
        }

        /// <summary>Le texte avec ses valeurs variables, écrites dans la manière de compter du pays.</summary>
        internal static string Format(string cle, string langue, object[] valeurs)
        {
            // Language fallback comes from Texte, so a missing translation is formatted from the
            // English pattern.
            string texte = Texte(cle, langue);
            // With no values the text is returned as is. Braces in the text are then never parsed
            // as placeholders.
            return valeurs == null || valeurs.Length == 0
                ? texte : string.Format(Culture(langue), texte, valeurs);
        }

        /// <summary>La culture du jeu, pour écrire les nombres à la française quand la langue est le français.</summary>
        internal static System.Globalization.CultureInfo Culture(string langue = null)
        {
            // An unknown language gives -1 and the en-US culture. For example, fr-FR writes 1.5 as
            // "1,5".
            int rang = Array.IndexOf(Langues, langue ?? LangueDuJeu);
            // If the system does not know the culture code, the invariant culture is used instead
            // of throwing.
            try { return System.Globalization.CultureInfo.GetCultureInfo(rang >= 0 ? Cultures[rang] : "en-US"); }
            catch { return System.Globalization.CultureInfo.InvariantCulture; }
        }
    }
}
