// The start of the game: loads the first scene ("welcome", or the one an argument names) and runs frames, reading lines
// from standard input. Verbs stand for the player's eyes and hands; any other line is typed into the game's debug
// console (DebugCommand: GEM n, BLOCK id n, FINISH, LOG). Each line runs at least one frame.
//   frames N | click NAME | press NAME X Y DX DY [N] | tap X Y | hold X Y [N] | drag X Y DX DY [N] | joy DX DY [N]
//   | screen | quit
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Play
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Scenes.Register();
            Application.LoadLevel(args.Length > 0 ? args[0] : "welcome");
            Host.Frame();
            string line;
            while (!Host.HasQuit && (line = Console.ReadLine()) != null)
            {
                try
                {
                    Run(line);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
                Host.Frame();
            }
            if (!Host.HasQuit)
            {
                Application.Quit();
            }
        }

        public static void Run(string line)
        {
            var w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0)
            {
                return;
            }
            switch (w[0])
            {
                case "frames":
                    Frames(Int(w, 1, 1));
                    break;
                case "click":
                    var go = Find(line.Trim().Substring(5).Trim());
                    if (go != null)
                    {
                        Touch(go, UICamera.currentCamera.WorldToScreenPoint(go.transform.position), Vector2.zero, 0, 1);
                    }
                    break;
                case "press":
                    go = Find(w[1]);
                    if (go != null)
                    {
                        Touch(go, (Vector2)UICamera.currentCamera.WorldToScreenPoint(go.transform.position) + Point(w, 2), Point(w, 4), Int(w, 6, 15), 1);
                    }
                    break;
                case "tap":
                    Touch(Surface(), Point(w, 1), Vector2.zero, 0, 2);
                    break;
                case "hold":
                    Touch(Surface(), Point(w, 1), Vector2.zero, 0, Int(w, 3, 45));
                    break;
                case "drag":
                    Touch(Surface(), Point(w, 1), Point(w, 3), Int(w, 5, 15), 1);
                    break;
                case "joy":
                    var joystick = Visible<GameJoystick>().LastOrDefault();
                    if (joystick != null)
                    {
                        var at = UICamera.currentCamera.WorldToScreenPoint(joystick.Position.position);
                        Touch(joystick.gameObject, at, Point(w, 1) * joystick.Radis, 2, Int(w, 3, 30));
                    }
                    break;
                case "screen":
                    foreach (var label in Visible<UILabel>().Where(l => l.enabled && l.text != ""))
                    {
                        Console.WriteLine("{0}/{1}: {2}", label.transform.parent.name, label.name, label.text);
                    }
                    break;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    if (Scenes.DebugConsole)
                    {
                        Scenes.DebugConsole.Label.text = line.Trim();
                        Scenes.DebugConsole.Apply();
                    }
                    break;
            }
        }

        public static void Frames(int n)
        {
            for (var i = 0; i < n && !Host.HasQuit; i++)
            {
                Host.Frame();
            }
        }

        // One finger, as NGUI reports it to go in the Update of the coming frames: pressed at pos, moved by move over steps
        // frames, held still hold frames (NGUI processes a touch every frame), lifted in the frame that runs next.
        public static void Touch(GameObject go, Vector2 pos, Vector2 move, int steps, int hold)
        {
            Host.Input(() =>
            {
                Input.SetTouchCount(1);
                UICamera.ProcessTouch(0, go, pos, true, false);
            });
            for (var i = 1; i <= steps + hold; i++)
            {
                Host.Frame();
                var at = pos + move * Math.Min(i, steps) / Math.Max(steps, 1);
                Host.Input(() => UICamera.ProcessTouch(0, go, at, false, false));
            }
            Host.Input(() =>
            {
                UICamera.ProcessTouch(0, go, pos + move, false, true);
                Input.SetTouchCount(0);
            });
        }

        // What a finger on the world touches: the map when it is open, else the input controller behind the HUD.
        static GameObject Surface()
        {
            var map = Visible<MapTouch>().FirstOrDefault();
            return map != null ? map.gameObject : Visible<InputControllor>().Select(c => c.gameObject).FirstOrDefault();
        }

        // The visible object of that name (or path end "a/b"), else one holding a label with that text; as NGUI finds
        // what a finger hits by its collider, the nearest one with a collider, itself or above.
        public static GameObject Find(string name)
        {
            var all = Visible<Transform>().ToList();
            var named = all.Where(x => x.name == name || Path(x).EndsWith("/" + name)).ToList();
            var t = named.FirstOrDefault(x => x.GetComponent<Collider>() != null) ?? named.FirstOrDefault()
                ?? all.FirstOrDefault(x => x.GetComponent<UILabel>() != null && x.GetComponent<UILabel>().text == name);
            if (t == null)
            {
                Console.WriteLine("no " + name);
                return null;
            }
            var hit = t;
            while (hit != null && hit.GetComponent<Collider>() == null)
            {
                hit = hit.parent;
            }
            return (hit ?? t).gameObject;
        }

        static string Path(Transform t)
        {
            return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
        }

        // Components on active objects that the player can see (NGUI hides a widget by scaling it to zero).
        static T[] Visible<T>() where T : Component
        {
            return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>()
                .Where(c => c.gameObject.activeInHierarchy && c.transform.lossyScale.x != 0).ToArray();
        }

        static Vector2 Point(string[] w, int i)
        {
            return new Vector2(Float(w, i), Float(w, i + 1));
        }

        static float Float(string[] w, int i)
        {
            return float.Parse(w[i], CultureInfo.InvariantCulture);
        }

        static int Int(string[] w, int i, int fallback)
        {
            return w.Length > i ? int.Parse(w[i]) : fallback;
        }
    }
}
