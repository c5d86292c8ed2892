/*
 * Runs one typed command at a time against the host. Execute splits a line into a verb and its
 * arguments and checks them. It then turns the verb into a simulated key, touch, UI click, swipe,
 * dropdown pick or alert answer. After each action it steps one or more fixed 1/60 s frames
 * through Frame or Frames, so the game reacts before the reply is built. An input stays set on the
 * host for the frames it lasts and is cleared before one last frame, so the game sees both the
 * press and the release. Show reads the live scene back as text for the same output.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Cydalor.Core.UI;
using Prime31;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The typed commands: each one runs frames or input through the host and answers with a line or
/// a few lines for standard output.
/// </summary>
public static class Commands
{
    /// <summary>
    /// One simulated frame. Frames rounds a duration to a whole number of these, so 0.5 s is 30
    /// frames.
    /// </summary>
    public const float FrameTime = 1f / 60f;
    /// <summary>
    /// Returned for an unknown verb and for any argument that fails its check, so every bad line
    /// still gets a reply.
    /// </summary>
    public const string Usage = "Commands: wait S | hold left|right S | press KEY [S] | click Menu.Button | swipe left|right | select NAME INDEX | alert TEXT | show | quit";

    /// <summary>
    /// Set by "quit"; Application.Quit sets Host.QuitRequested.
    /// </summary>
    public static bool QuitTyped { get; private set; }

    /// <summary>
    /// Runs one command line and returns its reply (null for an empty line).
    /// </summary>
    public static string Execute(string line)
    {
        // Splits into at most two parts: the verb and the rest of the line as typed. This lets
        // alert take text with spaces. A blank or whitespace-only line leaves no words and yields
        // null.
        string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return null;
        }
        string rest = words.Length > 1 ? words[1].Trim() : "";
        // The rest is split again for verbs that take separate arguments. Repeated spaces give no
        // empty entries, so "hold  left   2" still has two arguments.
        string[] args = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        float seconds;
        switch (words[0])
        {
            case "wait":
                // Each failed check breaks out of the switch and falls through to returning Usage.
                if (args.Length != 1 || !TryParse(args[0], out seconds))
                {
                    break;
                }
                Frames(seconds);
                return "Waited " + args[0] + " s.";
            case "hold":
                if (args.Length != 2 || (args[0] != "left" && args[0] != "right") || !TryParse(args[1], out seconds))
                {
                    break;
                }
                return Hold(args[0] == "left", seconds);
            case "press":
                KeyCode key;
                // Key names match KeyCode members without regard to case. IsDefined rejects a bare
                // number that Enum.TryParse would still accept. The hold time defaults to "0" when
                // it is left out.
                if (args.Length < 1 || args.Length > 2 || !Enum.TryParse(args[0], true, out key) || !Enum.IsDefined(typeof(KeyCode), key) || !TryParse(args.Length > 1 ? args[1] : "0", out seconds))
                {
                    break;
                }
                Host.SetKey(key, true);
                // The key stays down for at least one frame, so "press Space" with no time still
                // gives the game a frame with the key held; one more frame then runs with it
                // released.
                Frames(Mathf.Max(seconds, FrameTime));
                Host.SetKey(key, false);
                Frame();
                return "Pressed " + key + (args.Length > 1 ? " for " + args[1] + " s." : ".");
            case "click":
                if (args.Length != 1)
                {
                    break;
                }
                return Click(args[0]);
            case "swipe":
                if (args.Length != 1 || (args[0] != "left" && args[0] != "right"))
                {
                    break;
                }
                return Swipe(args[0] == "left");
            case "select":
                int index;
                if (args.Length != 2 || !int.TryParse(args[1], out index))
                {
                    break;
                }
                return Select(args[0], index);
            case "alert":
                if (rest.Length == 0)
                {
                    break;
                }
                // Answers with rest rather than args, so the whole text after the verb, spaces
                // included, is the answer. A frame is stepped only when an alert was actually
                // pending.
                if (!EtceteraAndroid.AnswerAlert(rest))
                {
                    return "No alert is open.";
                }
                Frame();
                return "Answered the alert with " + rest + ".";
            case "show":
                return Show();
            case "quit":
                // Only sets the flag; no frame is run here.
                QuitTyped = true;
                return "Bye.";
        }
        return Usage;
    }

    /// <summary>
    /// Parses with the invariant culture, so "0.5" reads the same under any machine locale.
    /// Negative times are refused, and NaN fails too because its comparison with 0 is false.
    /// </summary>
    static bool TryParse(string text, out float value)
    {
        return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) && value >= 0f;
    }

    /// <summary>
    /// Runs one frame of 1/60 s; an exception from game code goes to the log and play goes on.
    /// </summary>
    public static void Frame()
    {
        // Once quit is requested no more frames are stepped, so any later command leaves the game
        // as it is.
        if (Host.QuitRequested)
        {
            return;
        }
        // Catching here keeps one failing frame from ending the session; the next frame runs as
        // usual.
        try
        {
            Host.Step(FrameTime);
        }
        catch (Exception e)
        {
            Debug.LogError("Exception during a frame: " + e);
        }
    }

    public static void Frames(float seconds)
    {
        // Rounds to the nearest frame count: 0.1 s gives 6 frames, while 0.005 s gives 0, so a
        // very short wait runs nothing. The loop also stops early on a quit request.
        int count = Mathf.RoundToInt(seconds / FrameTime);
        for (int i = 0; i < count && !Host.QuitRequested; i++)
        {
            Frame();
        }
    }

    /// <summary>
    /// One finger down on that half of the screen for the time given, then lifted.
    /// </summary>
    static string Hold(bool left, float seconds)
    {
        Touch touch = new Touch();
        touch.fingerId = 0;
        // Places the finger at a quarter or three quarters of the screen width, at mid-height. On
        // a 1280x720 screen, left is (320, 360) and right is (960, 360).
        touch.position = new Vector2(Screen.width * (left ? 0.25f : 0.75f), Screen.height * 0.5f);
        Host.SetTouches(touch);
        Frames(Mathf.Max(seconds, FrameTime));
        // With no touches the finger is lifted, and the extra frame lets the game see the release
        // before the reply.
        Host.SetTouches();
        Frame();
        return "Held " + (left ? "left" : "right") + " for " + seconds.ToString(CultureInfo.InvariantCulture) + " s.";
    }

    /// <summary>
    /// Filters only on activeInHierarchy and keeps disabled components, so Click can tell a
    /// disabled button apart from a missing one.
    /// </summary>
    static IEnumerable<tk2dUIItem> ActiveButtons()
    {
        return UnityEngine.Object.FindObjectsOfType<tk2dUIItem>().Where(item => item.gameObject.activeInHierarchy);
    }

    /// <summary>
    /// The toggle buttons of Setting swap the method they send on down; their name follows it.
    /// </summary>
    static string Name(tk2dUIItem item)
    {
        string down = item.SendMessageOnDownMethodName;
        // With a down method set, the name keeps everything up to and including the first dot and
        // then adds that method: an item named "Setting.A" whose down method is now "B" reads as
        // "Setting.B". With no dot, IndexOf gives -1, so the prefix is empty and the name is the
        // method alone.
        return string.IsNullOrEmpty(down) ? item.name : item.name.Substring(0, item.name.IndexOf('.') + 1) + down;
    }

    static string Click(string name)
    {
        // All active matches are gathered first, so when an enabled and a disabled button share a
        // name, the enabled one is clicked.
        List<tk2dUIItem> matches = ActiveButtons().Where(item => Name(item) == name).ToList();
        if (matches.Count == 0)
        {
            // The hint lists only enabled buttons, each name once and sorted, so the reply doubles
            // as the list of valid targets.
            return "No active button named " + name + ". Active buttons: " + string.Join(", ", ActiveButtons().Where(item => item.enabled).Select(Name).Distinct().OrderBy(n => n)) + ".";
        }
        tk2dUIItem button = matches.FirstOrDefault(item => item.enabled);
        if (button == null)
        {
            return "Button " + name + " is disabled.";
        }
        // The click is simulated on the component, and one frame lets its handlers take effect
        // before the reply.
        button.SimulateClick();
        Frame();
        return "Clicked " + name + ".";
    }

    /// <summary>
    /// Drags the visible scroll list by one tile for a few frames, releases it and lets it settle.
    /// </summary>
    static string Swipe(bool left)
    {
        // Takes the first active PagedScrollArea. If several are active, which one comes first
        // depends on the order FindObjectsOfType returns.
        PagedScrollArea list = UnityEngine.Object.FindObjectsOfType<PagedScrollArea>().FirstOrDefault(area => area.gameObject.activeInHierarchy);
        if (list == null)
        {
            return "No scroll list is visible.";
        }
        // GetComponentInChildren also checks the list's own GameObject, which is where MainMenus
        // adds the scrollable area.
        tk2dUIScrollableArea area = list.GetComponentInChildren<tk2dUIScrollableArea>();
        // Holds the background for four frames at a fixed swipe velocity, positive for left and
        // negative for right. It then releases and waits 0.5 s (30 frames) for the list to settle.
        for (int i = 0; i < 4; i++)
        {
            area.isBackgroundButtonDown = true;
            area.swipeCurrVelocity = left ? 0.25f : -0.25f;
            Frame();
        }
        area.isBackgroundButtonDown = false;
        area.swipeCurrVelocity = 0f;
        Frames(0.5f);
        // The details panel is looked up under the list's parent, where it sits beside the list,
        // so the reply names the item shown after the swipe.
        UnlockableItemDetailsPanel details = list.transform.parent.GetComponentInChildren<UnlockableItemDetailsPanel>();
        return "Swiped " + (left ? "left" : "right") + (details != null ? ": " + details.nameText.text + "." : ".");
    }

    static string Select(string name, int index)
    {
        Dropdown dropdown = UnityEngine.Object.FindObjectsOfType<Dropdown>().FirstOrDefault(d => d.name == name && d.gameObject.activeInHierarchy);
        if (dropdown == null)
        {
            return "No dropdown named " + name + ".";
        }
        // Sets the value directly; the handler is then called by hand below.
        dropdown.value = index;
        // The dropdown's onValueChanged wiring.
        dropdown.GetComponentInParent<TestAd>().ChangeAdType();
        // One frame so the new ad type takes effect before the reply.
        Frame();
        return "Selected " + index + " in " + name + ".";
    }

    /// <summary>
    /// The scene, each visible menu with its texts and buttons, the other visible texts and
    /// buttons, the open alert, then the player's numbers.
    /// </summary>
    public static string Show()
    {
        StringBuilder text = new StringBuilder("Scene: " + Application.loadedLevelName);
        // Keeps only menus that are active and report IsVisible, sorted by name so the output
        // order is stable between runs.
        List<UIMenu> menus = UnityEngine.Object.FindObjectsOfType<UIMenu>().Where(menu => menu.gameObject.activeInHierarchy && menu.IsVisible()).OrderBy(menu => menu.name).ToList();
        foreach (UIMenu menu in menus)
        {
            text.Append("\nMenu " + menu.name + ":");
            Describe(text, menu.GetComponentsInChildren<tk2dTextMesh>(), menu.GetComponentsInChildren<tk2dUIItem>());
        }

        // Texts here are filtered only by having no UIMenu parent, because Describe itself applies
        // the active, opaque and non-empty checks.
        List<tk2dTextMesh> texts = UnityEngine.Object.FindObjectsOfType<tk2dTextMesh>().Where(t => t.GetComponentInParent<UIMenu>() == null).ToList();
        List<tk2dUIItem> buttons = ActiveButtons().Where(b => b.GetComponentInParent<UIMenu>() == null).ToList();
        // Collected apart so the "Other:" heading is written only when something was found.
        StringBuilder other = new StringBuilder();
        Describe(other, texts, buttons);
        foreach (tk2dUIProgressBar bar in UnityEngine.Object.FindObjectsOfType<tk2dUIProgressBar>())
        {
            // Value is scaled to a whole percent: 0.456 prints as 46%.
            other.Append("\n  " + bar.name + ": " + Mathf.RoundToInt(bar.Value * 100f) + "%");
        }
        foreach (Text label in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            other.Append("\n  " + label.name + ": " + Quote(label.text));
        }
        if (other.Length > 0)
        {
            text.Append("\nOther:").Append(other);
        }
        if (EtceteraAndroid.PendingAlert != null)
        {
            EtceteraAndroid.Alert alert = EtceteraAndroid.PendingAlert;
            // Buttons are joined as "[Yes] [No]".
            text.Append("\nAlert: " + alert.title + ": " + alert.message + " [" + string.Join("] [", alert.buttons) + "]");
        }

        GameManager game = GameManager.Main;
        // GameManager.Main is tested with Unity's object truth check. When it is absent, distance
        // is 0 and best comes from the saved "HighestScore" setting.
        int distance = game ? game.GetDistanceTravelledDisplay() : 0;
        int best = game ? game.GetBestScore() : PlayerConfig.Get<int>("HighestScore", 0);
        text.Append("\nCrystals: " + Inventory.Crystals + "  Lives: " + Inventory.Lives + "  Distance: " + distance + "  Best: " + best);
        return text.ToString();
    }

    static void Describe(StringBuilder text, IEnumerable<tk2dTextMesh> meshes, IEnumerable<tk2dUIItem> buttons)
    {
        foreach (tk2dTextMesh mesh in meshes)
        {
            // A mesh counts only if it is active, not fully transparent and has text, so a text
            // faded to alpha 0 is left out.
            if (mesh.gameObject.activeInHierarchy && mesh.color.a > 0f && !string.IsNullOrEmpty(mesh.text))
            {
                // A mesh named "Label" takes its parent's name, so a button caption is listed
                // under the button's name.
                string name = mesh.name == "Label" ? mesh.transform.parent.name : mesh.name;
                StoreItemTile tile = mesh.GetComponentInParent<StoreItemTile>();
                if (tile != null && tile.unlockable != null)
                {
                    // Text inside a store tile is prefixed with its unlockable's name, so the
                    // tiles' identical mesh names can be told apart.
                    name = tile.unlockable.Name + " " + name;
                }
                text.Append("\n  " + name + ": " + Quote(mesh.text));
            }
        }
        // Buttons must be both enabled and active to be listed; names go through Name, as in
        // Click.
        List<string> enabled = buttons.Where(b => b.enabled && b.gameObject.activeInHierarchy).Select(Name).ToList();
        if (enabled.Count > 0)
        {
            text.Append("\n  Buttons: " + string.Join(", ", enabled));
        }
    }

    static string Quote(string value)
    {
        // Line breaks become " / " so each entry stays on one output line: "a\nb" prints as "a /
        // b".
        return "\"" + value.Replace("\n", " / ") + "\"";
    }
}
