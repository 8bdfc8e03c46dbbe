// The host's part: loads the plugin as BepInEx does, sets up the game's side, then plays one frame
// of 0.1 s of game time for each command read from standard input, and prints the lights and the
// HUD's new messages.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DvergrLightControl;
using UnityEngine;

// Turns each line of standard input into a change of the stubs' static game state, a key press or
// a wait, then runs the frames. The two players each carry a circlet Light under a helmet that
// VisEquipment points to, and only "me" is the local player. A pressed key reaches RunFrame only
// in the single frame its command runs. An unrecognised line prints the command list and runs no
// frame.
const string Commands = "commands: day, night, enter P, leave P (P: me or ally), press KEY, "
    + "open PANEL, close PANEL (PANEL: chat, console, menu, textinput), die, revive, lang NAME, wait SECONDS";

// This is added before the HUD, chat and players exist. The plugin's base constructor has already
// opened its config file, and AddComponent calls its Awake at once.
new GameObject().AddComponent<DvergrLightControlPlugin>();

MessageHud.instance = new MessageHud();
Chat.instance = new Chat();
Localization localization = Localization.instance;
EnvMan.s_daylight = true;

string[] names = { "me", "ally" };
var players = new Dictionary<string, Player>();
var lights = new Dictionary<string, Light>();
foreach (string name in names)
{
    // As the game lights a worn circlet: a Light on a child object of the helmet.
    var helmet = new GameObject();
    var circlet = new GameObject();
    circlet.transform.parent = helmet.transform;
    lights[name] = circlet.AddComponent<Light>();
    var body = new GameObject();
    body.AddComponent<VisEquipment>().m_helmet = helmet.transform;
    players[name] = body.AddComponent<Player>();
}
Player.m_localPlayer = players["me"];

var panels = new Dictionary<string, Action<bool>>
{
    ["chat"] = open => Chat.instance.m_hasFocus = open,
    ["console"] = open => Console.s_visible = open,
    ["menu"] = open => Menu.s_visible = open,
    ["textinput"] = open => TextInput.s_visible = open,
};

int printed = 0;
string line;
while ((line = System.Console.ReadLine()) != null)
{
    // A blank line gives no words, so FirstOrDefault yields null and the default case prints the
    // command list. A missing second word leaves argument empty, which fails every guarded case
    // below.
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    string argument = words.Length > 1 ? words[1] : "";
    int frames = 1;
    KeyCode key = KeyCode.None;
    switch (words.FirstOrDefault())
    {
        case "day":
        case "night":
            EnvMan.s_daylight = words[0] == "day";
            break;
        // The when guard covers both patterns, so "leave bob" falls through to the default case.
        case "enter" or "leave" when players.ContainsKey(argument):
            players[argument].m_inInterior = words[0] == "enter";
            break;
        case "press" when Enum.TryParse(argument, true, out key):
            break;
        case "open" or "close" when panels.TryGetValue(argument, out Action<bool> setPanel):
            setPanel(words[0] == "open");
            break;
        case "die":
        case "revive":
            players["me"].m_dead = words[0] == "die";
            break;
        case "lang" when argument != "":
            localization.SetLanguage(argument);
            break;
        case "wait" when float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
            // Each second is ten frames of 0.1 s: "wait 2.5" runs 25 frames, while "wait 0.04"
            // rounds to 0, runs none and still prints.
            frames = (int)Math.Round(seconds * 10);
            break;
        default:
            System.Console.WriteLine(Commands);
            continue;
    }

    for (int i = 0; i < frames; i++)
        Loop.RunFrame(0.1f, key);

    List<string> shown = MessageHud.instance.m_shown;
    string lightsLine = string.Join(", ", names.Select(name => name + ": " + (lights[name].enabled ? "on" : "off")));
    // printed counts the messages already echoed, so only new ones follow the lights line. For
    // example, with 3 messages shown and printed at 1, the line gets the lights and the last two
    // messages.
    System.Console.WriteLine(string.Join("  ", shown.Skip(printed).Prepend(lightsLine)));
    printed = shown.Count;
}
