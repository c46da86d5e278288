using System.Globalization;
using System.Linq;
using System.Xml;
using Xunit;

// The game's data files, read through CXmlManager as the managers read them.
public class DataTests
{
    [Fact]
    public void EachPlainDataFileIsReadAsItselfNotAsTheTemporaryDocumentOfAnEarlierRead()
    {
        CXmlManager xml = Play.New().Game.XmlManager;
        CXmlManager.eFile[] files = { CXmlManager.eFile.Actions, CXmlManager.eFile.Camera, CXmlManager.eFile.Career, CXmlManager.eFile.CAS,
            CXmlManager.eFile.Endless, CXmlManager.eFile.News, CXmlManager.eFile.Perks, CXmlManager.eFile.Rewards, CXmlManager.eFile.Shop };
        string[] roots = files.Select(file =>
        {
            XmlReader reader = xml.GetXmlReader(file);
            reader.MoveToContent();
            string root = reader.Name;
            reader.Close();
            return root;
        }).ToArray();
        // Without a DisposeTempDoc between them, each read still gets its own file.
        Assert.Equal(new[] { "actions", "camera", "career", "cas", "endless", "data", "perks", "rewards", "shop" }, roots);
        xml.DisposeTempDoc();
    }

    // A phone set to a language that writes decimals with a comma reads the data's "0.45" as 0.45 too, not as 45.
    [Fact]
    public void TheDataNumbersReadTheSameUnderACommaDecimalLanguage()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        try { Assert.Equal(perkNumbers(CultureInfo.InvariantCulture), perkNumbers(new CultureInfo("de-DE"))); }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    static float[] perkNumbers(CultureInfo culture)
    {
        CultureInfo.CurrentCulture = culture;
        return Play.New().Game.PerksManager.Perks.SelectMany(p => new float[] { p.Weight, p.Buff, p.NextBuff }).ToArray();
    }
}
