// The host's part: sets the save folder, loads the scene and runs the frame loop from commands read
// on standard input, one a line, until the input ends.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        Engine.SetDataPath(Path.Combine(Directory.GetCurrentDirectory(), "save"));
        new GameScene();
        Engine.LoadScene(GameScene.SceneName);
        Engine.Frame();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Execute(line);
        }
    }

    /// <summary>
    /// wait S | tap | key K | click OBJECT METHOD [ARG] | pause | show
    /// </summary>
    public static void Execute(string line)
    {
        string[] words = line.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case null:
                break;
            case "wait":
                Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "tap":
                Engine.Tap();
                break;
            case "key":
                Engine.PressKey(Enum.Parse<KeyCode>(words[1], true));
                break;
            case "click":
                Click(words[1], words[2], words.Length > 3 ? words[3] : null);
                break;
            case "pause":
                Engine.Pause();
                break;
            case "show":
                foreach (Text text in Engine.FindAll<Text>())
                {
                    Console.WriteLine(text.name + ": " + text.text);
                }
                break;
            default:
                Console.WriteLine("unknown command: " + line);
                break;
        }
    }

    /// <summary>
    /// What a button or toggle wired in the inspector does: calls the public method on the named
    /// object or on one of its components, with the argument converted to the parameter's type.
    /// </summary>
    private static void Click(string objectName, string methodName, string arg)
    {
        GameObject go = Engine.Find(objectName);
        if (go == null)
        {
            Console.WriteLine("no object named " + objectName);
            return;
        }
        foreach (object target in new object[] { go }.Concat(go.GetComponents<Component>()))
        {
            MethodInfo method = target.GetType().GetMethods()
                .Where(m => m.Name == methodName && m.GetParameters().Length <= 1)
                .OrderBy(m => m.GetParameters().Length == (arg == null ? 0 : 1) ? 0 : 1)
                .FirstOrDefault();
            if (method != null)
            {
                ParameterInfo[] parameters = method.GetParameters();
                object[] args = parameters.Length == 0 ? null
                    : new[] { arg == null ? null : Convert.ChangeType(arg, parameters[0].ParameterType, CultureInfo.InvariantCulture) };
                try
                {
                    method.Invoke(target, args);
                }
                catch (TargetInvocationException e)
                {
                    Console.WriteLine("Exception: " + e.InnerException);
                }
                return;
            }
        }
        Console.WriteLine("no method " + methodName + " on " + objectName);
    }
}
