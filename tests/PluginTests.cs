/*
 * Drives the plugin through the stubs' static state. The constructor resets that state and builds
 * two players with circlet lights. Each test then loads the plugin, optionally from a config text,
 * runs frames, and checks the lights' enabled flags and the HUD's shown messages. Because all of
 * this state is shared, the tests run one after another, and Dispose stops each test's plugin from
 * receiving later frames.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using DvergrLightControl;
using UnityEngine;
using Xunit;

// The stand-ins hold static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the plugin as the host does: added to a GameObject, then frames of 0.25 s.</summary>
public class PluginTests : System.IDisposable
{
    /// <summary>
    /// This must equal the path that the BaseUnityPlugin stub builds from the plugin's GUID, or the
    /// config text written by Load would never be read.
    /// </summary>
    private const string ConfigPath = "BepInEx/config/com.Obmevan.dvergrlightcontrol.cfg";
    private const string Off = "💡 Dverger Circlet: off";
    private const string Night = "💡 Dverger Circlet: night mode (on)";
    private const string Day = "💡 Dverger Circlet: day mode (off)";

    private DvergrLightControlPlugin m_plugin;
    private readonly Player m_me;
    private readonly Player m_ally;
    private readonly Light m_myLight;
    private readonly Light m_allyLight;

    public PluginTests()
    {
        // Deleting the file makes each test start from the defaults that Bind writes back. The
        // player list is cleared because each Player's Awake appends to it, so players from
        // earlier tests would otherwise still be returned by GetAllPlayers.
        Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
        File.Delete(ConfigPath);
        Player.GetAllPlayers().Clear();
        EnvMan.s_daylight = true;
        Console.s_visible = Menu.s_visible = TextInput.s_visible = false;
        Chat.instance = new Chat();
        MessageHud.instance = new MessageHud();
        // PlayerPrefs and the Localization instance outlive a test, so a language set by an
        // earlier test is reset here.
        Localization.instance.SetLanguage("English");
        (m_me, m_myLight) = NewPlayer();
        (m_ally, m_allyLight) = NewPlayer();
        Player.m_localPlayer = m_me;
    }

    /// <summary>A disabled behaviour gets no more frames, so the next test's plugin runs alone.</summary>
    public void Dispose()
    {
        if (m_plugin != null)
            m_plugin.enabled = false;
    }

    private static (Player, Light) NewPlayer()
    {
        var helmet = new GameObject();
        var circlet = new GameObject();
        circlet.transform.parent = helmet.transform;
        Light light = circlet.AddComponent<Light>();
        var body = new GameObject();
        body.AddComponent<VisEquipment>().m_helmet = helmet.transform;
        return (body.AddComponent<Player>(), light);
    }

    private void Load(string config = null)
    {
        if (config != null)
            File.WriteAllText(ConfigPath, config);
        // The config must already be on disk at this point, because the plugin's base constructor
        // reads the file and its Awake runs inside AddComponent.
        m_plugin = new GameObject().AddComponent<DvergrLightControlPlugin>();
    }

    private static void Frames(int count, params KeyCode[] keys)
    {
        // The keys are passed in every frame, so Frames(4, KeyCode.L) presses L four times, not
        // once. Four frames of 0.25 s make the one second that the daylight tests wait for.
        for (int i = 0; i < count; i++)
            Loop.RunFrame(0.25f, keys);
    }

    private static List<string> Shown => MessageHud.instance.m_shown;

    [Fact]
    public void Load_BindsDefaultsAndLogsLoadedLine()
    {
        TextWriter standardOutput = System.Console.Out;
        var output = new StringWriter();
        System.Console.SetOut(output);
        Load();
        System.Console.SetOut(standardOutput);

        Assert.Contains("Dvergr Light Control v1.2.1 loaded. Key: L, AutoDaylight: True", output.ToString());
        Assert.Contains("ToggleKey = L", File.ReadAllText(ConfigPath));
    }

    [Fact]
    public void Load_ObeysConfigFile()
    {
        // Section names must match the plugin's own, since Bind only finds a key under its named
        // section.
        Load("[1. Raccourcis]\nToggleKey = K\n[2. Automatisation]\nAutoDaylight = false\n");

        // L is no longer bound, so the light stays on. K then turns it off, and 8 frames (2 s) of
        // night leave it off because AutoDaylight is false.
        Frames(1, KeyCode.L);
        Assert.True(m_myLight.enabled);
        Frames(1, KeyCode.K);
        Assert.False(m_myLight.enabled);
        EnvMan.s_daylight = false;
        Frames(8);
        Assert.False(m_myLight.enabled);
        Assert.Equal(new[] { Off }, Shown);
    }

    [Fact]
    public void Hotkey_FlipsLocalCircletWithNotice()
    {
        Load();
        Frames(1, KeyCode.L);
        Assert.False(m_myLight.enabled);
        Frames(1, KeyCode.L);
        Assert.True(m_myLight.enabled);
        Assert.Equal(new[] { Off, "💡 Dverger Circlet: on" }, Shown);
    }

    [Theory]
    [InlineData("chat")]
    [InlineData("console")]
    [InlineData("menu")]
    [InlineData("textinput")]
    [InlineData("dead")]
    [InlineData("no player")]
    public void Hotkey_DoesNothingWhileKeysAreTakenOrWithNoLivePlayer(string state)
    {
        // Only the state named by the test is set, so each case shows that this state alone blocks
        // the key.
        Chat.instance.m_hasFocus = state == "chat";
        Console.s_visible = state == "console";
        Menu.s_visible = state == "menu";
        TextInput.s_visible = state == "textinput";
        m_me.m_dead = state == "dead";
        if (state == "no player")
            Player.m_localPlayer = null;
        Load();

        Frames(1, KeyCode.L);
        Assert.True(m_myLight.enabled);
        Assert.Empty(Shown);
    }

    [Fact]
    public void Daylight_FirstReadingQuietThenNightfallNotified()
    {
        Load();
        // After four frames of 0.25 s, the first reading of daylight has turned the light off
        // without a notice.
        Frames(4);
        Assert.False(m_myLight.enabled);
        Assert.Empty(Shown);

        EnvMan.s_daylight = false;
        Frames(4);
        Assert.True(m_myLight.enabled);
        Assert.Equal(new[] { Night }, Shown);
    }

    [Fact]
    public void Daylight_DaybreakAndInteriorSwitchOnlyOnceASecondHasGathered()
    {
        EnvMan.s_daylight = false;
        Load();
        Frames(4);
        EnvMan.s_daylight = true;
        // Three frames make only 0.75 s, so daybreak is not applied yet; the fourth frame
        // completes the second.
        Frames(3);
        Assert.True(m_myLight.enabled);
        Frames(1);
        Assert.False(m_myLight.enabled);

        // Entering an interior counts as night and brings the night-mode notice.
        m_me.m_inInterior = true;
        Frames(4);
        Assert.True(m_myLight.enabled);
        Assert.Equal(new[] { Day, Night }, Shown);
    }

    [Fact]
    public void EveryFrame_LightTurnedBackOnIsOffAgain()
    {
        Load();
        Frames(1, KeyCode.L);
        m_myLight.enabled = true;
        Frames(1);
        Assert.False(m_myLight.enabled);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void EveryFrame_PlayerWithoutHelmetOrVisEquipmentLeftAlone(bool hasVisEquipment)
    {
        var body = new GameObject();
        if (hasVisEquipment)
            body.AddComponent<VisEquipment>();
        Player.m_localPlayer = body.AddComponent<Player>();
        Load();

        // The ally's light being off in daylight after 4 frames shows the plugin went on past a
        // local player it could not light. An exception would reach the test here, since the Loop
        // stub invokes methods without wrapping exceptions.
        Frames(4, KeyCode.L);
        Assert.False(m_allyLight.enabled);
    }

    [Fact]
    public void OtherPlayers_FollowDaylightAndOwnInteriorWhateverTheHotkey()
    {
        Load();
        Frames(1, KeyCode.L);
        Assert.False(m_allyLight.enabled);
        Frames(1, KeyCode.L);
        Assert.False(m_allyLight.enabled);

        // Only the ally enters, so its own interior flag, not the local player's, turns its light
        // on in daylight within one frame.
        m_ally.m_inInterior = true;
        Frames(1);
        Assert.True(m_allyLight.enabled);

        m_ally.m_inInterior = false;
        EnvMan.s_daylight = false;
        Frames(1);
        Assert.True(m_allyLight.enabled);
    }

    [Fact]
    public void OtherPlayers_LeftAloneWhenSettingOff()
    {
        Load("[4. Multijoueur]\nApplyToOtherPlayers = false\n");
        Frames(4);
        Assert.True(m_allyLight.enabled);
    }

    [Fact]
    public void Notices_SwitchedOffStillSwitchesLight()
    {
        Load("[3. Affichage]\nShowNotification = false\n");
        Frames(1, KeyCode.L);
        Assert.False(m_myLight.enabled);
        Assert.Empty(Shown);
    }

    [Fact]
    public void Notices_NoMessageHudStillSwitchesLight()
    {
        MessageHud.instance = null;
        Load();
        Frames(1, KeyCode.L);
        Assert.False(m_myLight.enabled);
    }

    [Fact]
    public void Language_NoticeInGameLanguage()
    {
        Localization.instance.SetLanguage("French");
        Load();
        Frames(1, KeyCode.L);
        Assert.Equal(new[] { "💡 Diadème de dverger : éteint" }, Shown);
    }

    [Theory]
    [InlineData("Abenaki")]
    [InlineData("Klingon")]
    public void Language_EnglishWhenNoText(string language)
    {
        Localization.instance.SetLanguage(language);
        Assert.Equal("Dverger Circlet: on", Traductions.Texte("allume"));
    }

    [Fact]
    public void Language_UnknownKeyNumbersAndTableSizes()
    {
        Assert.Equal("absent", Traductions.Texte("absent"));
        // French formats 1.5 with a decimal comma, so Format uses the culture of the named
        // language.
        Assert.Equal("1,5", Traductions.Format("{0}", "French", new object[] { 1.5 }));

        // Cultures is private and is read by reflection. Each language needs a culture and a text
        // in every entry of Textes, so all three lengths must match.
        var cultures = (string[])typeof(Traductions)
            .GetField("Cultures", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        Assert.Equal(Traductions.Langues.Length, cultures.Length);
        foreach (string[] texts in Traductions.Textes.Values)
            Assert.Equal(Traductions.Langues.Length, texts.Length);
    }
}
