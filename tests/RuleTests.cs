/*
 * Checks the rules beneath the played jobs by calling components directly: the CSV parser, shop
 * data loading, reward timing, scoring, the scroller, rock lanes, parallax, theme expiry, and the
 * resource, effect and table helpers. Most facts start the program, drive singletons such as
 * GameManager and ShopChargeManager through their public calls, and read the results from labels.
 * A few build bare GameObjects and step time with World.Run or World.Frame. Facts that change
 * Resources.path write or copy their files into a temporary directory and delete it at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IapExtension;
using Octopus.Android.CMGC;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules, branches and error paths that the jobs rest on, and the public calls of job 17.
/// </summary>
public class RuleTests : GameTest
{
    /// <summary>
    /// A header row a,b,c followed by three rows of numbers, used to trace the parser's bounds.
    /// </summary>
    const string Grid = "a,b,c\n1,2,3\n4,5,6\n7,8,9\n";

    [Fact]
    public void CsvParseTakesSubRangesReversedRangesAndChecksArguments()
    {
        // Bounds run start column, start row, end column, end row, all inclusive: (0,1,1,2) takes
        // columns 0 to 1 of rows 1 to 2.
        Assert.Equal(new[] { new[] { "1", "2" }, new[] { "4", "5" } }, SimpleCSVFileParser.Parse(Grid, 0, 1, 1, 2));
        // An end before its start reads backwards: (2,3,0,2) walks columns 2 to 0 over rows 3 then
        // 2.
        Assert.Equal(new[] { new[] { "9", "8", "7" }, new[] { "6", "5", "4" } }, SimpleCSVFileParser.Parse(Grid, 2, 3, 0, 2));
        // Empty text gives no rows, null throws ArgumentNullException, and -2 as a start or end
        // bound throws ArgumentException.
        Assert.Empty(SimpleCSVFileParser.Parse(""));
        Assert.Throws<ArgumentNullException>(() => SimpleCSVFileParser.Parse(null));
        Assert.Throws<ArgumentException>(() => SimpleCSVFileParser.Parse(Grid, -2));
        Assert.Throws<ArgumentException>(() => SimpleCSVFileParser.Parse(Grid, 0, 0, 0, -2));
    }

    [Fact]
    public void CsvToDictionaryAndToObjectMapHeaders()
    {
        // The first 0 picks row 0 as the headers, and the rest follow Parse's order. Columns 1 to
        // 0 over rows 3 then 2 give {b:8, a:7}, then a row where a is 4.
        Dictionary<string, string>[] rows = SimpleCSVFileParser.ToDictionary(SimpleCSVFileParser.Parse(Grid), 0, 1, 3, 0, 2);
        Assert.Equal(new Dictionary<string, string> { { "b", "8" }, { "a", "7" } }, rows[0]);
        Assert.Equal("4", rows[1]["a"]);
        // A table with no rows throws ArgumentException.
        Assert.Throws<ArgumentException>(() => SimpleCSVFileParser.ToDictionary(new string[0][]));

        // The map renames headers, and "Starting Gem" still binds to StartingGem. The -1 end
        // bounds run to the last column and row, giving one object for each of rows 1 to 3.
        GameConfig[] configs = SimpleCSVFileParser.ToObject<GameConfig>(Grid, 0, 0, 1, -1, -1, new Dictionary<string, string> { { "b", "Starting Gem" }, { "c", "GemsPerRound" } });
        Assert.Equal(new[] { 2, 5, 8 }, Array.ConvertAll(configs, config => config.StartingGem));
        Assert.Equal(9, configs[2].GemsPerRound);
    }

    [Fact]
    public void ShopSkipsBadRowsSortsByIndexAndSetsIconsAndTags()
    {
        string resources = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(resources, "Data"));
        // GameConfig.csv is copied so that start-up settings stay, while IapData.csv is replaced.
        File.Copy(Path.Combine(Resources.path, "Data", "GameConfig.csv"), Path.Combine(resources, "Data", "GameConfig.csv"));
        // Rows are written out of index order. The shop shows only indexes 0, 3 and 6, in index
        // order, and leaves out 1, 2 (empty name), 4 and 5.
        File.WriteAllText(Path.Combine(resources, "Data", "IapData.csv"), "序号,计费代码,计费点名称,资费（元）\n"
            + "3,003,主题海洋,6\n0,000,10个宝石,1\n2,002,,1\n4,004,多个宝石,1\n5,005,金币,1\n1,001,10个宝石,1\n6,006,20个宝石,2\n");
        Resources.path = resources;
        Program.Start();
        Do("click AddButton");
        Assert.Equal(new[] { "10个宝石", "主题海洋", "20个宝石" }, new[] { Text("NameLabel"), Text("NameLabel", 2), Text("NameLabel", 3) });
        Assert.Null(Find("NameLabel", 4));
        CMGCAndroid.paid = true;
        // Once paid, the third shown row adds 20 (20 to 40), and the second shown row, a theme,
        // grants theme1.
        Do("click BuyButton 3");
        Assert.Equal("40", Text("GemLabel"));
        Do("click BuyButton 2");
        Assert.Equal("theme1", ShopChargeManager.Instance.GetThemeName());
        Directory.Delete(resources, true);
    }

    [Fact]
    public void MessagePopupSaysUnderTenSecondsWhenTheRewardIsNear()
    {
        // A timestamp 3595 s old leaves 5 s until the hourly reward, under ten, so the short form
        // is shown. 0 gems make the start fail so that the message appears.
        PlayerPrefs.SetString("IAP_EXT_REWARD_TIEMSTAMP", new EncryptedData<DateTime>(DateTime.Now.AddSeconds(-3595)).EncryptedValue);
        SetGems(0);
        StartRound();
        Assert.EndsWith("距离下次奖励还有:\n\n不到10秒", Text("MessageLabel"));
    }

    [Fact]
    public void GemComesOnCrossingEach200AndEqualBestIsNoNewHighScore()
    {
        StartRound();
        // From 190, one rock reaches 200 and adds a gem (15 after the start charge, now 16). The
        // next rock reaches 210 and adds none.
        GameManager.Instance.score = 190;
        GameManager.Instance.AddScore(Find("Rock-Right1"));
        Assert.Equal("16", Text("GemLabel"));
        GameManager.Instance.AddScore(Find("Rock-Right1"));
        Assert.Equal("16", Text("GemLabel"));
        Assert.Equal("210", Text("ScoreLabel"));

        // GameReset returns to the held round. Ending it at 0 equals the best of 0, which shows no
        // NewHighScore.
        GameManager.Instance.GameReset();
        Do("click HintsButton", "wait 6");
        Assert.Equal("0", Text("FinalScoreLabel"));
        Assert.Null(Find("NewHighScore"));
    }

    [Fact]
    public void ScrollerWrapsBothWays()
    {
        GameObject start = new GameObject("Start");
        GameObject end = new GameObject("End");
        // Each wrap shifts by end minus start plus one, here 100. At -600 for 0.1 s, 50 goes to
        // -10 and wraps to 90. At 600, 90 goes to 150 and wraps to 50, then goes to 110 and wraps
        // to 10.
        end.transform.localPosition = new Vector3(0, 99, 0);
        GameObject go = new GameObject("Bar");
        go.transform.localPosition = new Vector3(0, 50, 0);
        Scroller scroller = go.AddComponent<Scroller>();
        scroller.startPosition = start.transform;
        scroller.endPosition = end.transform;
        scroller.enableScrolling = true;
        scroller.speed = -600;
        World.Run(0.1f);
        Assert.Equal(90, go.transform.localPosition.y, 3);
        scroller.speed = 600;
        World.Run(0.1f);
        Assert.Equal(50, go.transform.localPosition.y, 3);
        World.Run(0.1f);
        Assert.Equal(10, go.transform.localPosition.y, 3);
    }

    [Fact]
    public void RockTakesARandomLaneAndGapAtEachWrap()
    {
        StartRound();
        Rock rock = Find("Rock-Left1").GetComponent<Rock>();
        HashSet<float> lanes = new HashSet<float>();
        for (int i = 0; i < 40; i++)
        {
            // The offset is read before UpdatePosition, so gap is the step it took. That step is a
            // multiple of 3 from 0 to 297, and the lane's x and flip must match the rock's
            // direction.
            float offset = rock.offset;
            rock.UpdatePosition();
            World.Run(0.05f);
            float gap = offset - rock.offset;
            Assert.True(gap >= 0 && gap <= 297 && gap % 3 == 0);
            Assert.Equal(rock.direction == Rock.RockDirection.Left ? -200 : 200, rock.transform.localPosition.x);
            Assert.Equal(rock.direction == Rock.RockDirection.Left ? UIBasicSprite.Flip.Horizontally : UIBasicSprite.Flip.Nothing, rock.sprite.flip);
            lanes.Add(rock.transform.localPosition.x);
        }
        // Over 40 draws, both lanes, -200 and 200, appear.
        Assert.Equal(2, lanes.Count);
    }

    [Fact]
    public void RockLimiterSlowsWithin500AfterTheWrap()
    {
        StartRound();
        RockLimiter limiter = Find("RockLimiter").GetComponent<RockLimiter>();
        // rock2 at 2519 with rock1 at 100 slows rock1, while rock2 at 600 does not.
        limiter.rock1.offset = 100;
        limiter.rock2.offset = 2519;
        World.Run(0.05f);
        Assert.True(limiter.rock1.isMovingSlowly);
        limiter.rock2.offset = 600;
        World.Run(0.05f);
        Assert.False(limiter.rock1.isMovingSlowly);
    }

    [Fact]
    public void ParallaxLeavesLayersWhenTheViewPointIsAtDepthZero()
    {
        StartRound();
        // At depth 0 the layer keeps its own place. At depth -100 it shifts by a quarter of the
        // view point's x and y in the opposite direction: 100 and 40 give -25 and 300 - 10 = 290.
        Find("ViewPoint").transform.localPosition = new Vector3(100, 40, 0);
        World.Frame();
        Assert.Equal(new Vector3(0, 300, -25), Position("Clouds1"));
        Find("ViewPoint").transform.localPosition = new Vector3(100, 40, -100);
        World.Frame();
        Assert.Equal(new Vector3(-25, 290, -25), Position("Clouds1"));
    }

    [Fact]
    public void ThemeIsProlongedFromTodayOrFromItsEndDate()
    {
        Program.Start();
        CMGCAndroid.paid = true;
        // theme1 ended 5 days ago, so its 30 days count from today. theme2 has 10 days left, so
        // its 30 are added to make 40.
        ShopChargeManager.Instance.SetThemeExpireDate("theme1", DateTime.Now.AddDays(-5));
        ShopChargeManager.Instance.SetThemeExpireDate("theme2", DateTime.Now.AddDays(10));
        Do("click AddButton", "click BuyButton 5", "click BuyButton 6");
        Assert.Equal("剩余30天", Text("TimeLeftLabel"));
        Assert.Equal("剩余40天", Text("TimeLeftLabel", 2));

        // An unknown pay code grants nothing, and the gems stay at 20.
        ShopChargeManager.Instance.BuyProduct(new ShopChargeData { PayCode = "999" });
        Assert.Equal("20", Text("GemLabel"));
    }

    [Fact]
    public void EffectManagerThrowsForAMissingEffect()
    {
        StartRound();
        // Playing an effect under a name with no prefab throws ArgumentException.
        Assert.Throws<ArgumentException>(() => EffectManager.Instance.PlayEffect<GainScoreEffect>(Find("UFO"), "Missing"));
    }

    [Fact]
    public void ResourceManagerLoadsPrefabsByPathAndTypeNameAndResources()
    {
        Program.Start();
        // A path under Resources loads the prefab. LoadPrefab("Other") does not return the object
        // registered at Prefabs/Other. A type argument finds ExitPopup, and missing prefabs or
        // clips give null.
        GameObject effect = ResourceManager.Instance.LoadPrefab("Effects/GainScoreEffect");
        Assert.NotNull(effect.GetComponent<GainScoreEffect>());
        Assert.NotSame(World.RegisterPrefab("Prefabs/Other", () => new GameObject("Other")), ResourceManager.Instance.LoadPrefab("Other"));
        Assert.NotNull(ResourceManager.Instance.LoadPrefab<ExitPopup>());
        Assert.Null(ResourceManager.Instance.LoadPrefab("Missing"));
        Assert.Equal("gameover", ResourceManager.Instance.LoadResource<AudioClip>("Sounds/gameover").name);
        Assert.Null(ResourceManager.Instance.LoadResource<AudioClip>("Sounds/missing"));
    }

    [Fact]
    public void TableAssistantFillsAGridAndRemovesItsCells()
    {
        GameObject grid = new GameObject("Grid");
        // UpdateTable clones the registered cell under the grid for each item, calls back with the
        // clone, item and index, and sets repositionNow. RemoveAllCells destroys the children but
        // keeps the data.
        GameObject cell = World.RegisterPrefab("Cell", () => new GameObject("Cell"));
        TableAssistant<string> assistant = new TableAssistant<string>(grid.AddComponent<UIScrollView>(), grid.AddComponent<UIGrid>(), cell);
        List<string> configured = new List<string>();
        Assert.Empty(assistant.GetDatas());
        assistant.UpdateTable(new List<string> { "a", "b" }, (theObject, theData, theIndex) => configured.Add(theObject.name + theData + theIndex));
        Assert.Equal(new[] { "Cell(Clone)a0", "Cell(Clone)b1" }, configured);
        Assert.True(grid.GetComponent<UIGrid>().repositionNow);
        Assert.Equal(2, grid.transform.children.Count);
        assistant.RemoveAllCells();
        Assert.Empty(grid.transform.children);
        Assert.Equal(new[] { "a", "b" }, assistant.GetDatas());
    }

    [Fact]
    public void ShopChargeManagerHelpersFormatAndGiveBonuses()
    {
        Program.Start();
        // UpdateScore(199) adds one gem (20 to 21), and a following 200 adds none.
        ShopChargeManager.Instance.UpdateScore(199);
        Assert.Equal("21", Text("GemLabel"));
        ShopChargeManager.Instance.UpdateScore(200);
        Assert.Equal("21", Text("GemLabel"));
        // Prices show two decimals. Time spans run from the largest nonzero unit down and keep
        // zeros inside, so 5 s shows seconds alone.
        Assert.Equal("￥6.00", ShopChargeManager.GetRmbString(6));
        Assert.Equal("1天0小时3分4秒", ShopChargeManager.GetTimeSpanString(new TimeSpan(1, 0, 3, 4)));
        Assert.Equal("5秒", ShopChargeManager.GetTimeSpanString(TimeSpan.FromSeconds(5)));
        // A theme that was never bought expires now, within the last second.
        Assert.InRange(ShopChargeManager.Instance.GetExpireDateForTheme("theme9"), DateTime.Now.AddSeconds(-1), DateTime.Now);
    }
}
