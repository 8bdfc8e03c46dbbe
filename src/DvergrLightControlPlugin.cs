/*
 * Keeps the light components on the local player's helmet in a chosen on/off state. It can also
 * switch other players' helmet lights according to the local surroundings. Update reads the toggle
 * key and, once per second when automation is on, compares the environment with the last seen
 * state; both paths write m_lightEnabled. LateUpdate then pushes that flag onto the helmet's
 * lights each frame, while other players get a darkness value worked out from the environment
 * instead. Notices take their text from Traductions and appear through MessageHud.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using System.Collections.Generic;
using UnityEngine;

namespace DvergrLightControl
{
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    [BepInProcess("valheim.exe")]
    [BepInProcess("valheim.x86_64")]
    public class DvergrLightControlPlugin : BaseUnityPlugin
    {
        public const string PluginGUID = "com.Obmevan.dvergrlightcontrol";
        public const string PluginName = "Dvergr Light Control";
        public const string PluginVersion = "1.2.1";

        private ConfigEntry<KeyboardShortcut> m_toggleKey;
        private ConfigEntry<bool> m_autoDaylight;
        private ConfigEntry<bool> m_showNotification;
        private ConfigEntry<bool> m_applyToOtherPlayers;

        /// <summary>
        /// Desired state of the local helmet's lights, applied every frame; it starts on and is
        /// replaced by the environment at the first automatic check.
        /// </summary>
        private bool m_lightEnabled = true;
        /// <summary>
        /// Null means no environment check has run yet, so the first check can adopt the state
        /// silently.
        /// </summary>
        private bool? m_lastIsDark;
        private float m_checkTimer;

        /// Static access anywhere in the plugin.
        public static DvergrLightControlPlugin Instance { get; private set; }
        /// <summary>
        /// Depends on Instance, so it can only be used once Awake has assigned it.
        /// </summary>
        public static ManualLogSource Log => Instance.Logger;

        /// Reusable list, so the check every second allocates nothing.
        private static readonly List<Light> s_lights = new List<Light>();

        private void Awake()
        {
            // Must come before the Log call below, which reads Instance.
            Instance = this;

            // Default key: L.
            m_toggleKey = Config.Bind(
                "1. Raccourcis",
                "ToggleKey",
                new KeyboardShortcut(KeyCode.L),
                "Key that turns the Dvergr circlet's light on or off by hand.\nTouche pour allumer ou éteindre à la main la lumière du diadème de Dvergr.");

            m_autoDaylight = Config.Bind(
                "2. Automatisation",
                "AutoDaylight",
                true,
                "Turns the light off in daylight outdoors, and back on at night and in crypts, caves and dungeons.\nÉteint la lumière en plein jour à l'extérieur, et la rallume la nuit et dans les cryptes, grottes et donjons.");

            m_showNotification = Config.Bind(
                "3. Affichage",
                "ShowNotification",
                true,
                "Show a short notice on screen when the light switches.\nAffiche un court message à l'écran quand la lumière bascule.");

            m_applyToOtherPlayers = Config.Bind(
                "4. Multijoueur",
                "ApplyToOtherPlayers",
                true,
                "Also dims other players' circlets in daylight, on your screen only.\nÉteint aussi le diadème des autres joueurs en journée, sur votre écran seulement.");

            Log.LogInfo($"{PluginName} v{PluginVersion} loaded. Key: {m_toggleKey.Value.MainKey}, AutoDaylight: {m_autoDaylight.Value}");
        }

        private void Update()
        {
            Player player = Player.m_localPlayer;
            if (player == null || player.IsDead())
                return;

            // Checking the panels first keeps a key typed into chat or the console from also
            // flipping the light.
            if (!IsInputBlocked() && m_toggleKey.Value.IsDown())
            {
                // A manual toggle lasts until the next day/night change, because the automatic
                // check only rewrites the flag when darkness flips. Example: at night with the
                // light on, pressing the key turns it off; it stays off through the following day,
                // and the next nightfall turns it on again.
                m_lightEnabled = !m_lightEnabled;
                NotifyPlayer(Traductions.Texte(m_lightEnabled ? "allume" : "eteint"));
            }

            // The environment only needs checking once per second, no more.
            if (m_autoDaylight.Value)
            {
                m_checkTimer += Time.deltaTime;
                if (m_checkTimer >= 1f)
                {
                    // Reset rather than subtracted, so with 0.3 s frames the check fires at 1.2 s
                    // and the 0.2 s overshoot is dropped.
                    m_checkTimer = 0f;
                    CheckDaylightTransition(player);
                }
            }
        }

        private void LateUpdate()
        {
            // Runs after Valheim has set the light, so the override is never undone afterwards.
            Player player = Player.m_localPlayer;
            if (player == null)
                return;

            // Applied even with automation off, so the manual flag always overrides the game's own
            // setting.
            ApplyLightState(player, m_lightEnabled);

            if (!m_applyToOtherPlayers.Value)
                return;

            List<Player> all = Player.GetAllPlayers();
            // A single entry means only the local player is present.
            if (all == null || all.Count < 2)
                return;

            // The sun and the cave are identical for every other player: compute once, not ×N.
            bool envDark = IsEnvironmentDark(player);
            foreach (Player other in all)
            {
                // Combines the local player's surroundings with the other player's own interior
                // flag, so while the local player is inside, every other helmet is lit too.
                if (other != null && other != player)
                    ApplyLightState(other, envDark || other.InInterior());
            }
        }

        // --- Logic ---

        private void CheckDaylightTransition(Player player)
        {
            bool isDark = IsEnvironmentDark(player);

            // First observation: don't announce anything, just adopt the current state.
            if (m_lastIsDark == null)
            {
                m_lastIsDark = isDark;
                m_lightEnabled = isDark;
                return;
            }

            if (m_lastIsDark.Value != isDark)
            {
                m_lastIsDark = isDark;
                // Follow the transition, then let the player tap the key to override it.
                m_lightEnabled = isDark;
                NotifyPlayer(Traductions.Texte(isDark ? "nuit" : "jour"));
            }
        }

        private static bool IsEnvironmentDark(Player player)
        {
            // A missing player counts as daylight.
            if (player == null)
                return false;

            // Any interior is dark (crypt, cave, mine, house): the bright sun cannot get in.
            if (player.InInterior())
                return true;

            return !EnvMan.IsDaylight();
        }

        private static void ApplyLightState(Player player, bool state)
        {
            // Players without visible equipment or a helmet are left untouched.
            if (!player.TryGetComponent(out VisEquipment visEquipment))
                return;
            if (visEquipment.m_helmet == null)
                return;

            // Includes inactive children, so lights on disabled objects are switched too and show
            // the right state once they become active.
            visEquipment.m_helmet.GetComponentsInChildren(true, s_lights);
            foreach (Light light in s_lights)
            {
                // Writing only on change avoids setting the property again every frame.
                if (light != null && light.enabled != state)
                    light.enabled = state;
            }
            // Emptying the shared list drops its references to lights until the next call.
            s_lights.Clear();
        }

        /// <summary>True while a panel (chat, console, menu, map) eats the keys, so the same key cannot do two things at once.</summary>
        private static bool IsInputBlocked()
        {
            if (Chat.instance != null && Chat.instance.HasFocus())
                return true;
            if (Console.IsVisible())
                return true;
            if (Menu.IsVisible())
                return true;
            if (TextInput.IsVisible())
                return true;

            return false;
        }

        private void NotifyPlayer(string message)
        {
            // With notices off, state changes still happen, only silently.
            if (!m_showNotification.Value)
                return;
            if (MessageHud.instance != null)
                MessageHud.instance.ShowMessage(MessageHud.MessageType.Center, "💡 " + message, 0, null);
        }
    }
}
