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

        Assert.ThrowsAny<System.Exception>(() => loader.Load<LevelData>());
    }
}
