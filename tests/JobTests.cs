/*
 * Exercises MainController through the same Scene the example builds: each test calls the script's
 * public methods, sets Dropdown, InputField and Toggle values directly, and pumps FixedUpdate
 * through Root.SendMessage where time must pass. Boards are compared either through Shape, which
 * cuts the pattern out of wherever it sits, or through Live, which lists exact cell indices;
 * RuleTests reuses both. Button visibility is read from activeSelf, and the step counters from the
 * ShowSteps and WholeSteps texts. Application.quitting is static, so the test that subscribes to
 * it unsubscribes before asserting.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One test a job, each on a scene built and started as the example does, driven as a user does.
public class JobTests
{
    /// <summary>
    /// xUnit makes a new instance of the class for each test, so every test starts from its own
    /// freshly started Scene.
    /// </summary>
    readonly Scene scene = new Scene();
    MainController Controller => scene.Controller;

    // The live cells' bounding box, a line a row, wherever the pattern stands.
    internal static string Shape(Scene scene)
    {
        // RemoveEmptyEntries drops the empty piece after the final newline. For a blinker at row
        // 10, columns 10 to 12: top and bottom are 10, left is 10 (rows without a live cell offer
        // Columns, which never wins), right is 12, giving "###".
        var rows = scene.Board().Split('\n', StringSplitOptions.RemoveEmptyEntries);
        int top = Array.FindIndex(rows, row => row.Contains('#'));
        // An empty board gives "", which tests use to assert that every cell is dead.
        if (top < 0) return "";
        int bottom = Array.FindLastIndex(rows, row => row.Contains('#'));
        int left = rows.Min(row => row.Contains('#') ? row.IndexOf('#') : Scene.Columns);
        int right = rows.Max(row => row.LastIndexOf('#'));
        return string.Join("\n", rows[top..(bottom + 1)].Select(row => row[left..(right + 1)]));
    }

    // The live cells' indices, in board order.
    internal static int[] Live(Scene scene) => Enumerable.Range(0, scene.Cells.Count).Where(i => scene.Cells[i].isOn).ToArray();

    // Clears the board and clicks the given cells, as (row, column).
    void Draw(params (int row, int column)[] cells)
    {
        // ClearAll empties the board, as the BackToInit test checks, so only the given cells are
        // live afterwards.
        Controller.ClearAll();
        foreach (var (row, column) in cells) scene.Cells[row * Scene.Columns + column].isOn = true;
    }

    static bool Shown(Button button) => button.gameObject.activeSelf;
    /// <summary>
    /// A horizontal line of three at row 10: one step turns it into Down, and a second turns it
    /// back to Across.
    /// </summary>
    void Blinker() => Draw((10, 10), (10, 11), (10, 12));
    const string Across = "###", Down = "#\n#\n#";

    [Fact]
    public void StartShowsTheStartPatternTheRulesAndTheFirstImportCategory()
    {
        // The preview check relies on Resources.Load naming a sprite after its file, so each
        // entry's png must sit beside the tests under its entry's name; Image[1] is the preview
        // because Image[0] is the button's.
        Assert.Equal("##.\n.##\n...\n...\n###", Shape(scene));
        Assert.Equal(20, Controller.ChooseFormula.options.Count);
        Assert.Equal("B3/S23", Controller.ChooseFormula.options[0].text);
        var entries = scene.ImportButtons.Select(b => b.transform.parent.gameObject).ToList();
        Assert.All(entries, entry => Assert.True(entry.activeSelf));
        Assert.Equal("方块", entries[0].GetComponentsInChildren<Text>()[0].text);
        Assert.Equal("鸭子", entries[11].GetComponentsInChildren<Text>()[0].text);
        Assert.All(entries, entry => Assert.Equal(entry.GetComponentsInChildren<Text>()[0].text, entry.GetComponentsInChildren<Image>()[1].sprite.name));
    }

    [Fact]
    public void PresetRuleShowsTheRuleWithoutItsNoteAndTheNextStepFollowsIt()
    {
        // Index 11 differs from the starting 0, so the Dropdown raises onValueChanged.
        Controller.ChooseFormula.value = 11;
        Assert.Equal("B1/S1234", Controller.FormulaText.text);
        Draw((20, 20));
        Controller.RunOneStep();
        // B1: the lone cell's eight neighbours are born; S1234: the cell itself, with none, dies.
        Assert.Equal("###\n#.#\n###", Shape(scene));
    }

    [Fact]
    public void CustomRuleIsCheckedAndAppliedOnlyWhenValid()
    {
        foreach (var refused in new[] { "32", "9" })
        {
            // Both inputs are refused, and the rule shown stays the one from before.
            Controller.B_input.text = refused;
            Controller.UserDefinedFormula();
            Assert.True(Controller.FormulaCheckPanel.activeSelf);
            Assert.Equal("校验失败！\n请修改您的规则", Controller.FormulaCheckResult.text);
            Assert.Equal("B3/S23", Controller.FormulaText.text);
        }
        Controller.B_input.text = "1";
        Controller.S_input.text = "0";
        Controller.UserDefinedFormula();
        Assert.Equal("校验成功！", Controller.FormulaCheckResult.text);
        Assert.Equal("B1/S0", Controller.FormulaText.text);
        Draw((20, 20));
        Controller.RunOneStep();
        // Under B1/S0 the lone cell, with no neighbours, survives, and each of its eight
        // neighbours, seeing one live cell, is born: a full 3 by 3 block.
        Assert.Equal("###\n###\n###", Shape(scene));

        // Both inputs empty is accepted; with no birth and no survival counts the next step kills
        // every cell.
        Controller.B_input.text = Controller.S_input.text = "";
        Controller.UserDefinedFormula();
        Assert.Equal("校验成功！", Controller.FormulaCheckResult.text);
        Controller.RunOneStep();
        Assert.Equal("", Shape(scene));
    }

    [Fact]
    public void OneStepTurnsABlinker()
    {
        Blinker();
        Controller.RunOneStep();
        Assert.Equal(Down, Shape(scene));
        Assert.Equal("1/", Controller.ShowSteps.text);
        Assert.Equal("1", Controller.WholeSteps.text);
        // After a step the history can be walked, and the random buttons are hidden.
        Assert.True(Shown(Controller.PreviousStepButton) && Shown(Controller.NextStepButton));
        Assert.False(Shown(Controller.RandomButton1) || Shown(Controller.RandomButton2));
    }

    [Fact]
    public void RunAdvancesAtTheSetSpeedUntilStopped()
    {
        Blinker();
        Controller.BeginRun();
        Assert.True(Shown(Controller.StopButton));
        Assert.False(Shown(Controller.RunOneStepButton) || Shown(Controller.PreviousStepButton) || Shown(Controller.RandomButton1));
        Assert.Equal(Color.grey, Controller.RunButton.GetComponent<Image>().color);
        // At 4 generations a second, one generation takes 13 fixed steps of 0.02 s.
        for (int i = 0; i < 50; i++) scene.Root.SendMessage("FixedUpdate");
        // Fifty fixed steps bring generations at steps 13, 26 and 39, three in all, and after an
        // odd count the blinker stands Down.
        Assert.Equal("3", Controller.WholeSteps.text);
        Assert.Equal(Down, Shape(scene));

        Controller.StopRun();
        // Once stopped, further FixedUpdate calls leave the count at 3.
        for (int i = 0; i < 50; i++) scene.Root.SendMessage("FixedUpdate");
        Assert.Equal("3", Controller.WholeSteps.text);
        Assert.False(Shown(Controller.StopButton));
        Assert.True(Shown(Controller.RunOneStepButton) && Shown(Controller.PreviousStepButton) && Shown(Controller.NextStepButton));
        Assert.Equal(Color.white, Controller.RunButton.GetComponent<Image>().color);

        // At 60 a second, every fixed step makes a generation.
        Controller.SpeedUp();
        // Speed goes 4, 20, 60 with the two clicks, as the speed test shows.
        Controller.SpeedUp();
        Controller.BeginRun();
        for (int i = 0; i < 10; i++) scene.Root.SendMessage("FixedUpdate");
        // Ten steps at one generation each, on top of the 3 already counted, give 13.
        Assert.Equal("13", Controller.WholeSteps.text);

        // Run pressed twice, then stop, before the first generation: generation 0 is kept once.
        Blinker();
        Controller.BeginRun();
        Controller.BeginRun();
        Controller.StopRun();
        Controller.RunOneStep();
        Controller.RunOneStep();
        // No FixedUpdate runs between the clicks, so no generation passes, and two steps of a
        // period-2 blinker bring back Across.
        Assert.Equal(Across, Shape(scene));
    }

    [Fact]
    public void PreviousAndNextWalkTheHistoryAndHoldAtBothEnds()
    {
        Blinker();
        for (int i = 0; i < 3; i++) Controller.RunOneStep();
        // Four steps back from 3 go one past generation 0 and hold there.
        for (int i = 0; i < 4; i++) Controller.PreviousStep();
        Assert.Equal("0/", Controller.ShowSteps.text);
        Assert.Equal(Across, Shape(scene));
        Controller.NextStep();
        Assert.Equal("1/", Controller.ShowSteps.text);
        Assert.Equal(Down, Shape(scene));
        // From step 1, four steps forward stop at 3, the last one made, and WholeSteps stays 3.
        for (int i = 0; i < 4; i++) Controller.NextStep();
        Assert.Equal("3/", Controller.ShowSteps.text);
        Assert.Equal("3", Controller.WholeSteps.text);
        Assert.Equal(Down, Shape(scene));
    }

    [Fact]
    public void BackToInitRestoresGenerationZeroAndClearAllEmptiesTheBoard()
    {
        Blinker();
        for (int i = 0; i < 3; i++) Controller.RunOneStep();
        // BackToInit brings back generation 0, resets both counters, and shows the random and
        // one-step buttons again.
        Controller.BackToInit();
        Assert.Equal(Across, Shape(scene));
        Assert.Equal("0/", Controller.ShowSteps.text);
        Assert.Equal("0", Controller.WholeSteps.text);
        Assert.True(Shown(Controller.RandomButton1) && Shown(Controller.RunOneStepButton));
        // Stepping resumes from the restored pattern.
        Controller.RunOneStep();
        Assert.Equal(Down, Shape(scene));

        Controller.ClearAll();
        Assert.Equal("", Shape(scene));
        // ClearAll also resets the generation count.
        Assert.Equal("0", Controller.WholeSteps.text);
    }

    [Fact]
    public void SpeedStepsThroughOneFourTwentySixtyAndHoldsAtBothEnds()
    {
        var clicks = new Action[] { Controller.SpeedDown, Controller.SpeedDown, Controller.SpeedUp, Controller.SpeedUp, Controller.SpeedUp, Controller.SpeedUp };
        // Select is lazy, so the clicks run only when Assert.Equal enumerates seen, once each and
        // in order: from 4, down to 1 and held, then up through 4, 20 and 60, and held.
        var seen = clicks.Select(click =>
        {
            click();
            return Controller.SpeedText.text;
        });
        Assert.Equal(new[] { "1", "1", "4", "20", "60", "60" }, seen);
    }

    [Fact]
    public void ZoomsScaleTheBoard()
    {
        Controller.IncreasePanel();
        // The zooms scale x and y to 5, 2 and 1 and leave z at 1; Vector3 compares exact floats.
        Assert.Equal(new Vector3(5, 5, 1), scene.Panel.transform.localScale);
        Controller.MiddlePanel();
        Assert.Equal(new Vector3(2, 2, 1), scene.Panel.transform.localScale);
        Controller.DecreasePanel();
        Assert.Equal(new Vector3(1, 1, 1), scene.Panel.transform.localScale);
    }

    [Fact]
    public void RandomSeedsNewCellsInsideTheSeedingBlock()
    {
        // The drawn cell sits at the top-left corner of the 30-row, 20-column block the assertions
        // allow, rows 23 to 52 and columns 15 to 34.
        Draw((23, 15));
        Controller.RandomCreate5Cells();
        // The exact counts 6 and then 26 require every random cell to land on a dead cell.
        Assert.Equal(6, scene.Cells.Count(cell => cell.isOn));
        Controller.RandomCreate20Cells();
        var live = Live(scene);
        Assert.Equal(26, live.Length);
        Assert.All(live, i => Assert.InRange(i / Scene.Columns, 23, 52));
        Assert.All(live, i => Assert.InRange(i % Scene.Columns, 15, 34));
    }

    [Fact]
    public void PanelsOpen()
    {
        Controller.ShowImportPanel();
        Controller.ShowAboutPanel();
        Controller.ShowSettingPanel();
        // Opening one panel does not close another: all three are active at once.
        Assert.True(Controller.ImportPanel.activeSelf && Controller.AboutPanel.activeSelf && Controller.SettingPanel.activeSelf);
    }

    [Fact]
    public void ImportShowsEachCategoryAndLoadsAnEntryAsGenerationZero()
    {
        var shown = new[] { 12, 5, 2, 2 };
        // Going from 3 down to 0, the shown count drops from 12 to 2, stays at 2, then rises to 5
        // and 12, so both hiding and reshowing entries are checked.
        for (int k = 3; k >= 0; k--)
        {
            Controller.ChooseImportIndex(k);
            Assert.Equal(shown[k], scene.ImportButtons.Count(b => b.transform.parent.gameObject.activeSelf));
        }
        Controller.ChooseImportIndex(2);
        Assert.Equal(new[] { "滑翔机(T=4)", "太空船(T=4)" }, scene.ImportButtons.Take(2).Select(b => b.transform.parent.GetComponentsInChildren<Text>()[0].text));
        // A step is taken first, so the import's reset of both counters to 0 can be seen.
        Controller.RunOneStep();
        // The entry is loaded by invoking its button's onClick, as a user's click would.
        scene.ImportButtons[0].onClick.Invoke();
        Assert.Equal(".#.\n..#\n###", Shape(scene));
        Assert.Equal("0/", Controller.ShowSteps.text);
        Assert.Equal("0", Controller.WholeSteps.text);
    }

    [Fact]
    public void QuitGameQuitsTheApplication()
    {
        var quit = false;
        Action quitting = () => quit = true;
        Application.quitting += quitting;
        Controller.QuitGame();
        // The handler is removed before asserting, so a failure cannot leave it on the static
        // event.
        Application.quitting -= quitting;
        Assert.True(quit);
    }
}
