/*
 * A BepInEx plugin that scales the game's jump height by a multiplier the player can adjust while
 * playing. Load binds the settings, turns the key-name strings into KeyCodes once, and attaches
 * JumpController. Every frame, JumpController polls the hotkeys, which change the shared
 * JumpMultiplier entry. It then rewrites GameplayControls.Instance.jumpHeight from a remembered
 * baseline. OnGUI draws a short on-screen message after each hotkey action, timed by a countdown
 * that Update runs down.
 */
using System;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using BepInEx.Unity.IL2CPP;
using UnityEngine;

namespace AbyssJumpers;

[BepInPlugin(PluginGuid, PluginName, PluginVersion)]
public sealed class AbyssJumpersPlugin : BasePlugin
{
    internal const string PluginGuid = "QuameRio.AbyssJumpers";
    internal const string PluginName = "Abyss Jumpers";
    internal const string PluginVersion = "1.0.0";

    /// <summary>
    /// Both ends bound JumpMultiplier: the config range declared in Load and the clamp in
    /// AdjustMultiplier.
    /// </summary>
    internal const float MinMultiplier = 0.1f;
    internal const float MaxMultiplier = 10f;
    internal const float DefaultMultiplier = 1.5f;

    private const string KeyNameHint =
        "Key name. See Unity's key name reference for valid values: " +
        "https://docs.unity3d.com/ScriptReference/KeyCode.html - Restart required to change.";

    internal static ConfigEntry<float> JumpMultiplier = null!;
    internal static ConfigEntry<float> MultiplierStep = null!;
    internal static ManualLogSource Logger = null!;

    /// <summary>
    /// These keys are parsed once in Load and never re-read, so editing the key settings takes
    /// effect only after a restart.
    /// </summary>
    internal static KeyCode ToggleKey;
    internal static KeyCode IncreaseKey;
    internal static KeyCode DecreaseKey;
    internal static KeyCode ResetKey;

    public override void Load()
    {
        Logger = Log;

        JumpMultiplier = Config.Bind(
            "General",
            "JumpMultiplier",
            DefaultMultiplier,
            new ConfigDescription(
                $"Multiplies the game's normal jump height when Abyss Jumpers mode is on. " +
                $"1.0 = vanilla, 2.0 = twice as high, 0.5 = half as high. " +
                $"Values from {MinMultiplier} to {MaxMultiplier} are allowed.",
                new AcceptableValueRange<float>(MinMultiplier, MaxMultiplier)));

        MultiplierStep = Config.Bind(
            "General",
            "MultiplierStep",
            MinMultiplier,
            "How much the increase/decrease keys change JumpMultiplier by, per press.");

        var toggleKeyConfig   = Config.Bind("Keybinds", "ToggleKey",   "F1",     $"Toggles Abyss Jumpers mode on/off while playing. {KeyNameHint}");
        var increaseKeyConfig = Config.Bind("Keybinds", "IncreaseKey", "PageUp", $"Increases JumpMultiplier by MultiplierStep each press. {KeyNameHint}");
        var decreaseKeyConfig = Config.Bind("Keybinds", "DecreaseKey", "PageDown", $"Decreases JumpMultiplier by MultiplierStep each press. {KeyNameHint}");
        var resetKeyConfig    = Config.Bind("Keybinds", "ResetKey",    "Home",   $"Resets JumpMultiplier back to {DefaultMultiplier} while playing. {KeyNameHint}");

        // Each fallback matches the default string bound above, so a typo in the config gives the
        // same key as an untouched setting.
        ToggleKey   = ParseKey(toggleKeyConfig.Value,   KeyCode.F1,      "ToggleKey");
        IncreaseKey = ParseKey(increaseKeyConfig.Value, KeyCode.PageUp,  "IncreaseKey");
        DecreaseKey = ParseKey(decreaseKeyConfig.Value, KeyCode.PageDown, "DecreaseKey");
        ResetKey    = ParseKey(resetKeyConfig.Value,    KeyCode.Home,    "ResetKey");

        // JumpController must be attached only after the config entries and keys above are set,
        // because its Update reads them every frame.
        AddComponent<JumpController>();

        Log.LogInfo($"{PluginName} v{PluginVersion} loaded. Jump multiplier: {JumpMultiplier.Value:0.0}, toggle key: {ToggleKey}");
    }

    private static KeyCode ParseKey(string raw, KeyCode fallback, string settingName)
    {
        // The match ignores case, so "pageup" in the config resolves to KeyCode.PageUp.
        if (Enum.TryParse(raw, ignoreCase: true, out KeyCode parsed))
        {
            return parsed;
        }

        Logger.LogWarning($"'{raw}' isn't a recognized key name for {settingName}, falling back to {fallback}.");
        return fallback;
    }

    public sealed class JumpController : MonoBehaviour
    {
        /// <summary>
        /// Float tolerance for deciding whether jumpHeight still holds the value this controller
        /// wrote.
        /// </summary>
        private const float MatchTolerance = 0.0001f;
        /// <summary>
        /// Seconds a notification stays visible; Update subtracts Time.deltaTime from the timer
        /// each frame.
        /// </summary>
        private const float NotificationDuration = 2.5f;

        private bool modEnabled;
        /// <summary>
        /// NaN means no baseline has been captured yet, for example before gameplay controls exist.
        /// </summary>
        private float baselineJumpHeight = float.NaN;
        private float lastAppliedJumpHeight = float.NaN;

        private string notificationText = "";
        private float notificationTimer;
        private GUIStyle? labelStyle;

        /// <summary>
        /// The IntPtr constructor lets the IL2CPP runtime wrap the native component in this managed
        /// type.
        /// </summary>
        public JumpController(IntPtr ptr) : base(ptr) { }

        public void Update()
        {
            if (Input.GetKeyDown(ToggleKey))
            {
                modEnabled = !modEnabled;
                ShowNotification("Abyss Jumpers: " + (modEnabled ? "ON" : "OFF"));
            }

            if (Input.GetKeyDown(IncreaseKey))
            {
                AdjustMultiplier(MultiplierStep.Value);
            }

            if (Input.GetKeyDown(DecreaseKey))
            {
                AdjustMultiplier(-MultiplierStep.Value);
            }

            if (Input.GetKeyDown(ResetKey))
            {
                ResetMultiplier();
            }

            if (notificationTimer > 0f)
            {
                notificationTimer -= Time.deltaTime;
            }

            // With no controls instance, both values are forgotten, so the next instance's
            // jumpHeight is taken as a new baseline.
            var controls = GameplayControls.Instance;
            if (controls == null)
            {
                baselineJumpHeight = float.NaN;
                lastAppliedJumpHeight = float.NaN;
                return;
            }

            float currentJumpHeight = controls.jumpHeight;

            // If the current value matches what we last wrote, we already own it - the game
            // just read it back. Anything else means something else changed it, so take the
            // new value as the baseline.
            bool ourWriteUnchanged = !float.IsNaN(lastAppliedJumpHeight) &&
                                     Math.Abs(currentJumpHeight - lastAppliedJumpHeight) <= MatchTolerance;

            // Example: the baseline is 1.0 and the multiplier is 1.5, so 1.5 was written. Reading
            // 1.5 back keeps the baseline at 1.0. If the game sets 2.0, that value becomes the new
            // baseline and 3.0 is written.
            if (!ourWriteUnchanged || float.IsNaN(baselineJumpHeight))
            {
                baselineJumpHeight = currentJumpHeight;
            }

            // When the mode is off, the desired value is the baseline itself, so toggling off
            // restores the game's own height.
            float desired = modEnabled
                ? baselineJumpHeight * JumpMultiplier.Value
                : baselineJumpHeight;

            // Only rewrite when the value actually drifts, so a steady value
            // doesn't get reassigned every frame.
            if (Math.Abs(currentJumpHeight - desired) > MatchTolerance)
            {
                controls.jumpHeight = desired;
            }

            // This is recorded even when nothing was written, so the next frame's comparison is
            // against the value that should be present.
            lastAppliedJumpHeight = desired;
        }

        /// <summary>
        /// The style is built lazily on first draw and then reused.
        /// </summary>
        private void EnsureStyle()
        {
            if (labelStyle != null)
            {
                return;
            }

            // No monospace family is guaranteed to exist on every Windows install, so try
            // the common console-style fonts in order.
            Font font = Font.CreateDynamicFontFromOSFont(new[] { "Consolas", "Courier New", "Lucida Console" }, 16);

            labelStyle = new GUIStyle
            {
                font = font,
                fontSize = 16,
                alignment = TextAnchor.MiddleLeft,
            };
            labelStyle.normal.textColor = new Color(0.8235294f, 0.8039216f, 0.89411765f);
        }

        public void OnGUI()
        {
            if (notificationTimer <= 0f)
            {
                return;
            }

            EnsureStyle();

            float x = 12f;
            // The label sits 79 pixels above the bottom edge; on a 1080-pixel-high screen, y is
            // 1001.
            float y = Screen.height - 24f - 55f;

            // Black shadow offset by one pixel down-right first, then the text on top.
            var shadowStyle = new GUIStyle(labelStyle);
            shadowStyle.normal.textColor = new Color(0f, 0f, 0f, 0.8f);

            GUI.Label(new Rect(x + 1f, y + 1f, 300f, 24f), notificationText, shadowStyle);
            GUI.Label(new Rect(x, y, 300f, 24f), notificationText, labelStyle);
        }

        private void AdjustMultiplier(float delta)
        {
            // Example: 9.95 plus a step of 0.1 clamps to 10, and 0.15 minus 0.1 clamps to 0.1.
            float clamped = Mathf.Clamp(JumpMultiplier.Value + delta, MinMultiplier, MaxMultiplier);
            JumpMultiplier.Value = clamped;
            ShowNotification($"Jump Multiplier: {clamped:0.00}");
        }

        private void ResetMultiplier()
        {
            JumpMultiplier.Value = DefaultMultiplier;
            ShowNotification($"Jump Multiplier: {DefaultMultiplier:0.00} (reset)");
        }

        /// <summary>
        /// A new message replaces any visible one and restarts the full countdown.
        /// </summary>
        private void ShowNotification(string text)
        {
            notificationText = text;
            notificationTimer = NotificationDuration;
        }
    }
}
