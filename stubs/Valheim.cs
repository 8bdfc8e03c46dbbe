// Stand-in for Valheim's game assembly, in the global namespace as the game has its types.
// Each state that the plugin reads (dead, in an interior, daylight, a panel open) is a plain value
// that the host sets.
using System.Collections.Generic;
using UnityEngine;

public class Player : MonoBehaviour
{
    public static Player m_localPlayer;
    private static readonly List<Player> s_players = new List<Player>();

    public bool m_dead;
    public bool m_inInterior;

    private void Awake() => s_players.Add(this);

    public static List<Player> GetAllPlayers() => s_players;

    public bool IsDead() => m_dead;

    public bool InInterior() => m_inInterior;
}

public class VisEquipment : MonoBehaviour
{
    public Transform m_helmet;
}

public static class EnvMan
{
    public static bool s_daylight = true;

    public static bool IsDaylight() => s_daylight;
}

public class Chat
{
    public static Chat instance;
    public bool m_hasFocus;

    public bool HasFocus() => m_hasFocus;
}

public static class Console
{
    public static bool s_visible;

    public static bool IsVisible() => s_visible;
}

public static class Menu
{
    public static bool s_visible;

    public static bool IsVisible() => s_visible;
}

public static class TextInput
{
    public static bool s_visible;

    public static bool IsVisible() => s_visible;
}

public class MessageHud
{
    public enum MessageType
    {
        Center
    }

    public static MessageHud instance;

    /// <summary>Each message shown, in order, for the host to print and a test to read.</summary>
    public readonly List<string> m_shown = new List<string>();

    public void ShowMessage(MessageType type, string text, int amount, Sprite icon) => m_shown.Add(text);
}

public class Localization
{
    private static Localization m_instance;
    private string m_language;

    /// <summary>Created on first use, in the language saved in PlayerPrefs.</summary>
    public static Localization instance =>
        m_instance ?? (m_instance = new Localization { m_language = PlayerPrefs.GetString("language", "English") });

    public void SetLanguage(string language)
    {
        m_language = language;
        PlayerPrefs.SetString("language", language);
    }

    public string GetSelectedLanguage() => m_language;
}
