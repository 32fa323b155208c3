// The start: plays the host (Unity player and web page) and takes typed commands, one a line:
//   wait N | click ID | type TEXT | axis NAME VALUE | button NAME on|off | key NAME
//   page TYPE DATA | screen | quit
// `--editor [TRACK]` runs it as the editor would, straight into TRACK when one is given.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

static class Program
{
    static void Main(string[] args)
    {
        bool editor = args.Length > 0 && args[0] == "--editor";
        Example.Boot(editor, editor && args.Length > 1 ? args[1] : null);
        Example.Step(60);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] w = line.Trim().Split(' ', 3);
            Console.WriteLine("> " + line.Trim());
            switch (w[0])
            {
                case "wait": Example.Step(int.Parse(w[1])); break;
                case "click": string id = line.Trim().Substring(6); if (!Host.Click(id)) Console.WriteLine("no " + id + " on screen"); Example.Step(2); break;
                case "type": Host.Type(line.Trim().Substring(5)); Example.Step(2); break;
                case "axis": Host.SetAxis(w[1], float.Parse(w[2], CultureInfo.InvariantCulture)); break;
                case "button": Host.SetButton(w[1], w[2] == "on"); break;
                case "key": Host.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); Example.Step(); break;
                case "page": Example.SendToPage(w[1] + "|" + (w.Length > 2 ? w[2] : "")); Example.Step(); break;
                case "screen": PrintScreen(); break;
                case "quit": return;
                case "": break;
                default: Console.WriteLine("unknown command " + w[0]); break;
            }
        }
    }

    static void PrintScreen()
    {
        foreach (var d in Host.Screen.Where(d => !string.IsNullOrEmpty(d.texture) || !string.IsNullOrWhiteSpace(d.text)))
            Console.WriteLine(d.texture != null ? "  [" + d.texture + "]" : d.kind == "Button" ? "  [" + d.text + "]" : "  " + d.text);
    }
}
