// Plays the Unity engine's part for src/MainController.cs in place of the scene, which is not
// written: builds the objects that the scene would hold, sets the script's public fields, and
// calls Awake and Start as the engine does. The example and the tests both start here.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Every object hangs under Root, and MainController sits on Root itself, since SendMessage here
/// reaches only the components of the object it is called on, not its children.
/// </summary>
public class Scene
{
    /// <summary>
    /// The board has 3750 cells, and cell (row, column) is at index row * Columns + column, so (2,
    /// 3) is 103 and the last, (74, 49), is 3749.
    /// </summary>
    public const int Rows = 75, Columns = 50;
    public readonly GameObject Root = new GameObject("MainController");
    public readonly MainController Controller;
    public readonly GameObject Panel;
    // Row by row, Columns cells a row.
    public readonly List<Toggle> Cells = new List<Toggle>();
    public readonly List<Button> ImportButtons = new List<Button>();

    public Scene()
    {
        var c = Controller = Root.AddComponent<MainController>();
        // Panel sits under View under Root; Screen reports its localScale.x as the zoom.
        Panel = Add(Add(Root, "View"), "Panel");
        // Cells are made in index order, so a cell's place among Panel's children matches its
        // index in Cells.
        for (int i = 0; i < Rows * Columns; i++)
        {
            var cell = Add(Panel, "Slay" + i);
            cell.AddComponent<Image>();
            Cells.Add(cell.AddComponent<Toggle>());
        }
        // The four panels start hidden, and Screen lists only those whose activeSelf is true.
        c.ImportPanel = Add(Root, "ImportPanel", false);
        c.AboutPanel = Add(Root, "AboutPanel", false);
        c.SettingPanel = Add(Root, "SettingPanel", false);
        c.FormulaCheckPanel = Add(Root, "FormulaCheckPanel", false);
        c.FormulaCheckResult = Label(c.FormulaCheckPanel, "FormulaCheckResult", null);
        c.ChooseFormula = Add(Root, "ChooseFormula").AddComponent<Dropdown>();
        c.FormulaText = Label(Root, "FormulaText", "B3/S23");
        c.B_input = Add(Root, "B_input").AddComponent<InputField>();
        c.S_input = Add(Root, "S_input").AddComponent<InputField>();
        c.RunButton = NamedButton(Root, "RunButton");
        c.RunOneStepButton = NamedButton(Root, "RunOneStepButton");
        // Stop, Previous and Next start hidden; the other buttons start shown.
        c.StopButton = NamedButton(Root, "StopButton", false);
        c.PreviousStepButton = NamedButton(Root, "PreviousStepButton", false);
        c.NextStepButton = NamedButton(Root, "NextStepButton", false);
        c.RandomButton1 = NamedButton(Root, "RandomButton1");
        c.RandomButton2 = NamedButton(Root, "RandomButton2");
        c.WholeSteps = Label(Root, "WholeSteps", "0");
        c.ShowSteps = Label(Root, "ShowSteps", "0/");
        c.SpeedText = Label(Root, "SpeedText", "4");
        c.Content = Add(c.ImportPanel, "Content");
        // ImportButtons[i] is the Button of entry i, and code that needs the entry climbs from the
        // button to its parent.
        for (int i = 0; i < 12; i++)
        {
            // In child order: the name Text, the Button with its Image and its label Text, and
            // the preview Image.
            var entry = Add(c.Content, "Entry" + i);
            Label(entry, "Name", null);
            var button = NamedButton(entry, "Button");
            Label(button.gameObject, "Label", null);
            // With this order an entry's first Text is its name and its second Image is the
            // preview, the first being the Button's own Image; Screen reads them by those indices.
            Add(entry, "Preview").AddComponent<Image>();
            ImportButtons.Add(button);
        }
        // Awake and Start run only once every field is set and every object built, Awake first as
        // in the engine.
        Root.SendMessage("Awake");
        Root.SendMessage("Start");
    }

    /// <summary>
    /// New objects are active unless active is false, and each is added as the parent's last child.
    /// </summary>
    static GameObject Add(GameObject parent, string name, bool active = true)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        child.SetActive(active);
        return child;
    }

    static Text Label(GameObject parent, string name, string text)
    {
        var label = Add(parent, name).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// The Image is added before the Button, and Screen reads the Run button's colour from it.
    /// </summary>
    static Button NamedButton(GameObject parent, string name, bool shown = true)
    {
        var child = Add(parent, name, shown);
        child.AddComponent<Image>();
        return child.AddComponent<Button>();
    }

    // The board, a line a row: '#' for a live cell, '.' for a dead one.
    public string Board() => string.Concat(Cells.Select((cell, i) => (cell.isOn ? "#" : ".") + (i % Columns == Columns - 1 ? "\n" : "")));

    public string Screen()
    {
        var c = Controller;
        // ShowSteps and WholeSteps are printed side by side, so "1/" and "3" show as step 1/3.
        var screen = new StringBuilder($"rule {c.FormulaText.text}  step {c.ShowSteps.text}{c.WholeSteps.text}  speed {c.SpeedText.text}  zoom {Panel.transform.localScale.x}  buttons:");
        var buttons = new[] { c.RunButton, c.RunOneStepButton, c.StopButton, c.PreviousStepButton, c.NextStepButton, c.RandomButton1, c.RandomButton2 };
        foreach (var button in buttons.Where(b => b.gameObject.activeSelf)) screen.Append(" " + button.name);
        // The colour is compared field by field with grey; any other colour prints as white.
        screen.Append(c.RunButton.GetComponent<Image>().color == Color.grey ? " (Run grey)" : " (Run white)").Append("  panels:");
        foreach (var panel in new[] { c.ImportPanel, c.AboutPanel, c.SettingPanel, c.FormulaCheckPanel }.Where(p => p.activeSelf)) screen.Append(" " + panel.name);
        screen.AppendLine();
        if (c.FormulaCheckPanel.activeSelf) screen.AppendLine(c.FormulaCheckResult.text);
        // The panel check sits in the loop condition, so no entry is listed while ImportPanel is
        // hidden; hidden entries are skipped as well.
        for (int i = 0; c.ImportPanel.activeSelf && i < ImportButtons.Count; i++)
        {
            var entry = ImportButtons[i].transform.parent.gameObject;
            if (entry.activeSelf)
                screen.AppendLine($"import {i}: {entry.GetComponentsInChildren<Text>()[0].text}, preview {entry.GetComponentsInChildren<Image>()[1].sprite?.name ?? "none"}");
        }
        return screen.Append(Board()).ToString();
    }
}
