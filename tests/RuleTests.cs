using System.Linq;
using Xunit;

// The rules that the jobs rest on: reading RLE patterns, and the board's edges.
public class RuleTests
{
    readonly Scene scene = new Scene();

    [Fact]
    public void RleReaderReadsRunsRowEndsAndLongCounts()
    {
        // Runs with and without counts, and counted row ends after a first run and after a later one.
        scene.Controller.rule("x = 6, y = 5, rule = B3/S23o2$2ob2o2$2b2obo!");
        Assert.Equal("#.....\n......\n##.##.\n......\n..##.#", JobTests.Shape(scene));
        // Runs of more than one digit: the glider gun's 36 cells span 36 columns and 9 rows.
        scene.Controller.rule("x = 36, y = 9, rule = B3/S2324bo$22bobo$12b2o6b2o12b2o$11bo3bo4b2o12b2o$2o8bo5bo3b2o$2o8bo3bob2o4bobo$10bo5bo7bo$11bo3bo$12b2o!");
        var gun = JobTests.Shape(scene).Split('\n');
        Assert.Equal(9, gun.Length);
        Assert.Equal(36, gun[0].Length);
        Assert.Equal(36, gun.Sum(row => row.Count(cell => cell == '#')));
    }

    [Fact]
    public void EdgeCellsSeeOnlyTheCellsThatExist()
    {
        scene.Controller.ClearAll();
        // Three cells in each corner, and a blinker across the middle of each edge.
        var cells = new[] { 0, 1, 50, 48, 49, 99, 3650, 3700, 3701, 3698, 3748, 3749, 500, 550, 600, 549, 599, 649, 20, 21, 22, 3720, 3721, 3722 };
        foreach (var i in cells) scene.Cells[i].isOn = true;
        scene.Controller.RunOneStep();
        // Each corner fills to a block; each blinker keeps its middle and gains the inner cell beside it.
        Assert.Equal(new[] { 0, 1, 21, 48, 49, 50, 51, 71, 98, 99, 550, 551, 598, 599, 3650, 3651, 3671, 3698, 3699, 3700, 3701, 3721, 3748, 3749 }, JobTests.Live(scene));
    }
}
