// The example: plays the engine's part for src/MainController.cs. It builds the scene, relays
// the commands typed on standard input, one a line, as a user's clicks, and prints the screen
// after each, until the input ends or the script's QuitGame ends it.
using System;
using System.Reflection;
using UnityEngine;

var scene = new Scene();
var controller = scene.Controller;
var quit = false;
Application.quitting += () => quit = true;
Console.WriteLine(scene.Screen());
string line;
while (!quit && (line = Console.ReadLine()) != null)
{
    var words = line.Trim().Split(' ', 2);
    var argument = words.Length > 1 ? words[1] : "";
    try
    {
        switch (words[0])
        {
            case "formula":
                controller.ChooseFormula.value = int.Parse(argument);
                break;
            case "B":
                controller.B_input.text = argument;
                break;
            case "S":
                controller.S_input.text = argument;
                break;
            case "import":
                var button = scene.ImportButtons[int.Parse(argument)];
                if (controller.ImportPanel.activeSelf && button.transform.parent.gameObject.activeSelf)
                    button.onClick.Invoke();
                else
                    Console.WriteLine($"import entry {argument} is not shown");
                break;
            case "cell":
                var place = argument.Split(' ');
                var cell = scene.Cells[int.Parse(place[0]) * Scene.Columns + int.Parse(place[1])];
                cell.isOn = !cell.isOn;
                break;
            case "wait":
                for (int i = 0; i < double.Parse(argument) * 50; i++) scene.Root.SendMessage("FixedUpdate");
                break;
            default:
                // A public method of MainController, with its one argument where it takes one, as
                // a button's On Click calls it.
                var method = typeof(MainController).GetMethod(words[0], BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (method == null)
                {
                    Console.WriteLine($"unknown command: {words[0]}");
                    continue;
                }
                var parameters = method.GetParameters();
                method.Invoke(controller, parameters.Length == 0 ? null : new[] { Convert.ChangeType(argument, parameters[0].ParameterType) });
                break;
        }
    }
    catch (Exception error)
    {
        Console.WriteLine($"{line}: {(error.InnerException ?? error).Message}");
    }
    if (!quit) Console.WriteLine(scene.Screen());
}
