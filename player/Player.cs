// The start: does the Unity player's part. Registers the scenes and prefabs, loads a scene, runs frames and reads typed commands.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Player
{
    /// <summary>
    /// Writer that the screen and board dumps go to. Run replaces it with its own output, so those
    /// dumps and the error lines land in the same stream.
    /// </summary>
    private static TextWriter s_out = Console.Out;
    /// <summary>
    /// Screen position of the last pointer press. It is kept between commands so that release lifts
    /// the pointer where touch or drag left it.
    /// </summary>
    private static Vector3 s_pointer;
    /// <summary>
    /// Button of that press: 0 for left, 1 for right.
    /// </summary>
    private static int s_button;

    public static int Main(string[] args)
    {
        return Run(args, Console.In, Console.Out);
    }

    // Starts from scene 0 (or --scene NAME) and runs the commands read from input until quit or the end of input.
    public static int Run(string[] args, TextReader input, TextWriter output)
    {
        s_out = output;
        Engine.Reset();
        ServerStart.Start();
        Scenes.Register();
        // The scene name is the word after --scene. If --scene is the last argument, scene 0 loads
        // instead; for example {"--scene","Map"} gives at = 0 and 1 < 2, so Map loads.
        int at = Array.IndexOf(args, "--scene");
        if (at >= 0 && at + 1 < args.Length)
        {
            SceneManager.LoadScene(args[at + 1]);
        }
        else
        {
            SceneManager.LoadScene(0);
        }
        // Two frames run after loading, as after the scene command, before any command looks at
        // the new scene.
        Frames(2);
        // The loop ends at the end of input, when the game asks to quit, or at a quit line.
        for (string line = input.ReadLine(); line != null && !Engine.QuitRequested; line = input.ReadLine())
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped.
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            if (line == "quit")
            {
                break;
            }
            // A failing command is reported as "error: <line>: <message>" and the loop moves on to
            // the next line. Frames already run by that command stay run.
            try
            {
                Command(line);
            }
            catch (Exception e)
            {
                output.WriteLine("error: " + line + ": " + e.Message);
            }
        }
        // OnApplicationQuit is sent however the loop ended, including a quit asked for by the
        // game.
        Engine.SendToAll("OnApplicationQuit", null);
        output.Flush();
        return 0;
    }

    public static void Frames(int count)
    {
        // Stops early once the game asks to quit, so a long wait ends with the game.
        for (int i = 0; i < count && !Engine.QuitRequested; i++)
        {
            Engine.Frame();
        }
    }

    private static void Command(string line)
    {
        // Words are split on runs of spaces. rest is everything after the first space, with inner
        // spaces kept: "tap Play Button" gives rest "Play Button".
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string rest = words.Length > 1 ? line.Substring(line.IndexOf(' ') + 1).Trim() : "";
        switch (words[0])
        {
            case "wait":
                // Seconds become frames at 60 per second: "wait 0.5" runs 30 frames and "wait
                // 0.01" rounds 0.6 up to 1. A missing number throws, and Run reports it.
                Frames((int)Math.Round(Number(words[1]) * 60));
                break;
            case "tap":
                // "right" is the button only when it is the third of exactly three words: "tap
                // Play right" taps Play with the right button. Otherwise the whole rest is the
                // name.
                bool right = words.Length == 3 && words[2] == "right";
                Tap(right ? words[1] : rest, right);
                break;
            // touch and drag both press at a new point, so a drag is a held pointer moved by
            // repeated presses.
            case "touch":
                Pointer(words, true);
                break;
            case "drag":
                Pointer(words, true);
                break;
            case "release":
                Engine.Pointer(s_pointer, false, s_button);
                Frames(1);
                break;
            // A shot is a press and a release at the same point, one frame each, so two frames in
            // all.
            case "shoot":
                Pointer(words, true);
                Engine.Pointer(s_pointer, false, s_button);
                Frames(1);
                break;
            case "key":
                // The key name is parsed without regard to case, so "key escape" gives
                // KeyCode.Escape. The key is held for one frame, then released for one more.
                KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true);
                Engine.Key(key, true);
                Frames(1);
                Engine.Key(key, false);
                Frames(1);
                break;
            case "type":
                InputField field = Named<InputField>(words[1]);
                // The text is rest with the field's name cut off: "type Name  Bob Smith" gives
                // "Bob Smith". onEndEdit then hands that text to its listeners as when editing
                // ends.
                field.text = words.Length > 2 ? rest.Substring(words[1].Length).Trim() : "";
                field.onEndEdit.Invoke(field.text);
                Frames(1);
                break;
            case "pick":
                // The option is chosen by index, not by label.
                Named<Dropdown>(words[1]).value = int.Parse(words[2]);
                Frames(1);
                break;
            case "screen":
                s_out.Write(ScreenText());
                break;
            case "board":
                s_out.Write(BoardText());
                break;
            case "scene":
                SceneManager.LoadScene(rest);
                Frames(2);
                break;
            case "file":
                // Only queues rest on EditorUtility.answers for a later call to take; no frame
                // runs.
                UnityEditor.EditorUtility.answers.Enqueue(rest);
                break;
            case "deeplink":
                Sony.SonyServices.DeliverDeeplink(rest);
                Frames(1);
                break;
            default:
                // Run reports this as "error: <line>: unknown command".
                throw new ArgumentException("unknown command");
        }
    }

    private static float Number(string text)
    {
        // The invariant culture makes "0.5" parse the same way on every machine locale.
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    // The pointer (the right button when the last word says so) pressed at a world point, through the main camera; one frame.
    private static void Pointer(string[] words, bool pressed)
    {
        var world = new Vector3(Number(words[1]), Number(words[2]), 0f);
        // Without a main camera, the world point is used as the screen point as it stands.
        s_pointer = Camera.main != null ? Camera.main.WorldToScreenPoint(world) : world;
        // The button is the fourth word: "touch 1 2 right" presses the right button.
        s_button = words.Length > 3 && words[3] == "right" ? 1 : 0;
        EventSystem.pointerOverUI = false;
        Engine.Pointer(s_pointer, pressed, s_button);
        Frames(1);
    }

    // Presses and clicks (with the right button if asked) the active UI object of that name, or the OnGUI button with that label; one frame.
    private static void Tap(string name, bool right)
    {
        // The first active component with exactly that object name that handles clicks. If several
        // match, the search order decides which one.
        MonoBehaviour target = Object.FindObjectsOfType<MonoBehaviour>()
            .FirstOrDefault(c => c.gameObject.name == name && c is IPointerClickHandler && c.gameObject.activeInHierarchy);
        if (target != null)
        {
            var click = new PointerEventData(EventSystem.current) { button = right ? PointerEventData.InputButton.Right : PointerEventData.InputButton.Left };
            // Only down handlers on the target's own object get OnPointerDown, not those on its
            // children. They get it before the click, with the same event data.
            foreach (IPointerDownHandler down in target.GetComponentsInChildren<IPointerDownHandler>().Where(d => ((Component)d).gameObject == target.gameObject))
            {
                down.OnPointerDown(click);
            }
            ((IPointerClickHandler)target).OnPointerClick(click);
        }
        else if (GUI.buttons.Contains(name))
        {
            // The OnGUI button takes this press in the frame run below.
            GUI.press = name;
        }
        else
        {
            throw new ArgumentException("nothing to tap");
        }
        Frames(1);
    }

    private static T Named<T>(string name) where T : Component
    {
        // The first match is used. When there is none, the message names the type and name, as in
        // "no InputField named Name".
        return Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.name == name)
            ?? throw new ArgumentException("no " + typeof(T).Name + " named " + name);
    }

    // What the screen and speakers give: scene, open popups, texts, buttons, clips playing.
    public static string ScreenText()
    {
        var s = new StringBuilder();
        s.AppendLine("scene: " + SceneManager.GetActiveScene().name);
        var popups = Object.FindObjectsOfType<MonoBehaviour>().OfType<IPopup>().Where(p => p.isOn);
        s.AppendLine("popups: " + string.Join(", ", popups.Select(p => ((MonoBehaviour)p).gameObject.name)));
        foreach (Text text in Object.FindObjectsOfType<Text>())
        {
            // Disabled or empty texts are left out. Line breaks become " / " so each text stays on
            // one output line.
            if (text.enabled && text.text.Length > 0)
            {
                s.AppendLine("text " + text.gameObject.name + ": " + text.text.Replace("\n", " / "));
            }
        }
        foreach (InputField field in Object.FindObjectsOfType<InputField>())
        {
            // Fields are listed even when empty.
            s.AppendLine("field " + field.gameObject.name + ": " + field.text);
        }
        var buttons = Object.FindObjectsOfType<Selectable>().Where(b => b is IPointerClickHandler).Select(b => b.gameObject.name);
        // Click-handling selectables and OnGUI labels are joined and duplicates dropped, so a name
        // found in both shows once.
        s.AppendLine("buttons: " + string.Join(", ", buttons.Concat(GUI.buttons).Distinct()));
        // A clip counts only if it is playing, set, above zero volume and not muted.
        var clips = Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying && a.clip != null && a.volume > 0f && !a.mute).Select(a => a.clip.name);
        s.AppendLine("playing: " + string.Join(", ", clips));
        return s.ToString();
    }

    // The board, one line a row (top first), one letter a cell (its top layer): the colour's initial, or a short type code.
    public static string BoardText()
    {
        BubbleShooter shooter = BubbleShooter.instance;
        var editor = Object.FindObjectOfType<QuameVio.BubbleShooter.LevelEditor.LevelEditor>();
        // The editor's board is used only when there is no shooter board. With neither, the result
        // is "no board".
        if ((shooter == null || shooter.board == null) && editor != null)
        {
            return EditorBoardText(editor);
        }
        if (shooter == null || shooter.board == null)
        {
            return "no board\n";
        }
        Board board = shooter.board;
        var s = new StringBuilder();
        BubbleQueue queue = shooter.bubbleQueue;
        // A missing queue gives shots 0 and an empty queue. Empty queue slots are skipped.
        s.AppendLine("score " + shooter.score + ", shots " + (queue != null ? queue.bubbleCount : 0)
            + ", queue " + (queue != null ? string.Join(" ", queue.bubbles.Where(b => b != null).Select(Cell)) : ""));
        // Rows run from the first occupied row (at least 0) to the last occupied one, leaving out
        // rows outside the camera's view.
        for (int row = Math.Max(0, board.firstOccupiedRow); row <= board.lastOccupiedRow; row++)
        {
            if (!OnScreen(board, row))
            {
                continue;
            }
            // The row number is padded to four places. Odd rows get one more space to show their
            // half-cell offset: row 3 prints "   3 |  ".
            s.Append(row.ToString().PadLeft(4)).Append(row % 2 == 1 ? " |  " : " | ");
            for (int col = 0; col < board.colCount; col++)
            {
                s.Append(Cell(Top(board, col, row))).Append(' ');
            }
            s.AppendLine();
        }
        return s.ToString();
    }

    // The level editor's board: the level's name, size and shot count, then every row ('R' for a random bubble).
    private static string EditorBoardText(QuameVio.BubbleShooter.LevelEditor.LevelEditor editor)
    {
        Board board = editor.board;
        var s = new StringBuilder();
        s.AppendLine("level " + editor.levelName.text + ", rows " + board.rowCount + ", shots " + editor.bubbleCounterUI.value);
        for (int row = 0; row < board.rowCount; row++)
        {
            s.Append(row.ToString().PadLeft(4)).Append(row % 2 == 1 ? " |  " : " | ");
            // Odd rows have one cell fewer: with colCount 11, odd rows print 10 cells.
            for (int col = 0; col < board.colCount - row % 2; col++)
            {
                IBubble bubble = Top(board, col, row);
                // A live, randomizable coloured bubble with no colour yet prints as 'R'.
                bool random = bubble is ColoredBubble c && c && c.isRandomizable && c.bubbleColorMask == BubbleColorMask.none;
                s.Append(random ? 'R' : Cell(bubble)).Append(' ');
            }
            s.AppendLine();
        }
        return s.ToString();
    }

    private static bool OnScreen(Board board, int row)
    {
        Camera camera = Camera.main;
        if (camera == null)
        {
            // With no camera, every row counts as on screen.
            return true;
        }
        float y = board.bubbleContainer.position.y + board.GetPositionOnBoard(0, row).y;
        // A row is shown when its world y is within the camera's half-height plus one cell radius
        // of the camera's y. With the camera at y 0, size 10 and radius 0.5, that means |y| <=
        // 10.5.
        return Math.Abs(y - camera.transform.position.y) <= camera.orthographicSize + board.cellRadius;
    }

    // The bubble on the highest layer of a cell (a lock or an overlay covers the bubble under it).
    private static IBubble Top(Board board, int col, int row)
    {
        // The cast to Object filters out destroyed bubbles through Unity's null test. The highest
        // layer sorts last, and an empty or null cell gives null.
        return board.GetCells(col, row)?.Where(b => (b as Object) != null).OrderBy(b => b.layer).LastOrDefault();
    }

    private static char Cell(IBubble bubble)
    {
        // A missing or destroyed bubble prints '.'.
        if (bubble == null || (bubble as Object) == null)
        {
            return '.';
        }
        switch (bubble.bubbleColorMask)
        {
            case BubbleColorMask.red: return 'r';
            case BubbleColorMask.blue: return 'b';
            case BubbleColorMask.green: return 'g';
            case BubbleColorMask.yellow: return 'y';
            case BubbleColorMask.pink: return 'p';
            // Purple is 'v' because 'p' is taken by pink.
            case BubbleColorMask.purple: return 'v';
        }
        // Other bubbles print the capitalised first letter of their prefab name without "(Clone)":
        // "BombBubble(Clone)" gives 'B', and an empty name gives '?'.
        string name = bubble.gameObject.name.Replace("(Clone)", "");
        return name.Length > 0 ? char.ToUpperInvariant(name[0]) : '?';
    }
}
