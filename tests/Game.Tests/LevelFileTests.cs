/*
 * Exercises the XML level loader and the level controller's loading path. An in-memory level is
 * parsed into grid cells, attributes and a chip set. A document with a DTD must fail to load. A
 * loader built from a file path must read the file again on every Load. A level must still load
 * when only its XML file is present and no balance asset exists.
 */
using System.IO;
using System.Text;
using Match3Engine;
using Match3Level;
using Xunit;

public class LevelFileTests
{
    [Fact]
    public void LevelLoaderXmlReadsTheGridRowFirstWithTheChipSet()
    {
        // Each Line is one row, y, and each Cell in it is one column, x. So GetCell(1,0) is the
        // second cell of the first line and GetCell(0,1) is the box cell that opens the second
        // line.
        const string xml = "<root><Level silverCoinFallingTime=\"1.5\"><LevelId>7</LevelId>"
            + "<Line><Cell exists=\"true\" color=\"2\"/><Cell exists=\"false\"/></Line>"
            + "<Line><Cell exists=\"true\" box=\"BOX_EMPTY\"/><Cell exists=\"true\" ice=\"1\"/></Line>"
            + "<ChipSet><chip number=\"1\" probability=\"50\"/><chip number=\"3\" probability=\"50\"/></ChipSet>"
            + "</Level></root>";

        var level = new LevelLoaderXML(new MemoryStream(Encoding.UTF8.GetBytes(xml))).Load<LevelData>().levelData;

        Assert.Equal("7", level.LevelId);
        Assert.Equal(1.5f, level.silverCoinFallingTime);
        Assert.Equal(2, level.width);
        Assert.Equal(2, level.height);
        // Two chips are listed, numbered 1 and 3, so chipCount follows the number of chip entries
        // and not the highest chip number.
        Assert.Equal(2, level.chipCount);
        Assert.Equal(2, level.GetCell(0, 0).color);
        Assert.False(level.GetCell(1, 0).exists);
        Assert.Equal(LevelData.BOX_EMPTY, level.GetCell(0, 1).box);
        Assert.Equal(1, level.GetCell(1, 1).ice);
    }

    [Fact]
    public void LevelLoaderXmlRefusesADocumentWithADtd()
    {
        const string xml = "<!DOCTYPE root [<!ENTITY x \"y\">]><root><Level/></root>";

        var loader = new LevelLoaderXML(new MemoryStream(Encoding.UTF8.GetBytes(xml)));

        // ThrowsAny accepts an exception of any type, so this only requires that loading stops
        // somewhere.
        Assert.ThrowsAny<System.Exception>(() => loader.Load<LevelData>());
    }

    [Fact]
    public void LevelLoaderXmlReadsItsFileAgainOnEachLoad()
    {
        string path = Path.GetTempFileName();
        File.WriteAllText(path, "<root><Level><LevelId>7</LevelId></Level></root>");
        var loader = new LevelLoaderXML(path);

        Assert.Equal("7", loader.Load<LevelData>().levelData.LevelId);
        // The second Load on the same loader must still find the id, so the first Load must not
        // leave the loader with nothing to read.
        Assert.Equal("7", loader.Load<LevelData>().levelData.LevelId);
        File.Delete(path);
    }

    [Fact]
    public void ALevelLoadsWithoutTheBalanceAsset()
    {
        using (var run = new GameRun())
        {
            run.StartGame();
            // Game data with the level file but without Levels/Match3Levels, read by a new process.
            string resources = UnityEngine.Player.ResourcesPath;
            // The copied tree holds only Levels/st005.xml, so the balance asset is absent once
            // ResourcesPath points at its root.
            string levels = Path.Combine(run.SaveFolder, "Resources", "Levels");
            Directory.CreateDirectory(levels);
            File.Copy(Path.Combine(resources, "Levels", "st005.xml"), Path.Combine(levels, "st005.xml"));
            UnityEngine.Player.ResourcesPath = Path.GetDirectoryName(levels);
            // Clearing the private static _levelsBalance and currFieldData drops what StartGame
            // cached, so GetFieldData has to read the copied folder.
            typeof(LevelLoadController).GetField("_levelsBalance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            LevelLoadController.currFieldData = null;
            try
            {
                Assert.Equal("st005", LevelLoadController.GetFieldData(5).LevelId);
                // Level 5 resolves to the st005 file, and with no balance asset currLevelBalance
                // stays null instead of the load failing.
                Assert.Null(LevelLoadController.currLevelBalance);
            }
            finally
            {
                // Restoring the path and clearing the cache in finally keeps later tests in the
                // same process on the real resources, even when an assertion fails.
                UnityEngine.Player.ResourcesPath = resources;
                LevelLoadController.currFieldData = null;
            }
        }
    }
}
