/*
 * Checks the rules the game rests on: half points for a fast tap, validation of pattern and level
 * settings, shop limits, coin label shortening and object pool reuse. The pattern and label rules
 * are run directly on their objects without starting the game.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The rules that the game rests on.
public class RuleTests : GameTest
{
    [Fact]
    public void AFastFireworkScoresHalfPointsWithARewardingWord()
    {
        Start("tutorial_done=1");
        Run("play");
        // A normal firework rising faster than 5 is far from its top, so the tap scores half of
        // the perfect 100 with one of four words.
        Tap(Await(f => f.type == FireworkType.Normal && Vy(f) > 5f && f.transform.position.y > -8f));
        Assert.Equal(50, Manager.score);
        Assert.Matches("\\+50 /  (NICE|GOOD|GREAT|COOL)!", Show());
    }

    [Fact]
    public void PatternValidationPadsCutsAndTurnsDeprecatedCoinsIntoNormal()
    {
        CustomizedFireworkPattern padded = new CustomizedFireworkPattern { pattern = FireworkPattern.Horizontal, numberOfFireworks = 3, fireworkOrder = new List<FireworkType> { FireworkType.Bomb } };
        // Validate pads a short order with Normal up to numberOfFireworks and names the pattern
        // with one letter per firework.
        padded.Validate();
        Assert.Equal(new[] { FireworkType.Bomb, FireworkType.Normal, FireworkType.Normal }, padded.fireworkOrder);
        Assert.Equal("Horizontal (3) | B-N-N", padded.name);

        CustomizedFireworkPattern cut = new CustomizedFireworkPattern { pattern = FireworkPattern.Fan, numberOfFireworks = 2, fireworkOrder = new List<FireworkType> { FireworkType.Coin, FireworkType.Bomb, FireworkType.Bomb } };
        // A long order is cut to the count, and a Coin in it becomes Normal.
        cut.Validate();
        Assert.Equal(new[] { FireworkType.Normal, FireworkType.Bomb }, cut.fireworkOrder);

        CustomizedFireworkPattern single = new CustomizedFireworkPattern { pattern = FireworkPattern.None, numberOfFireworks = 4, fireworkOrder = new List<FireworkType> { FireworkType.Bomb, FireworkType.Normal } };
        DifficultyLevel level = new DifficultyLevel { perfectThreshold = -2, patterns = new[] { single } };
        // Validating as level 2 forces a None pattern to one firework and keeps the first order
        // entry. It raises a threshold below 1 to 1 and names the level after the index and the
        // original -2.
        level.Validate(2);
        Assert.Equal(1, single.numberOfFireworks);
        Assert.Equal(new[] { FireworkType.Bomb }, single.fireworkOrder);
        Assert.Equal(1, level.perfectThreshold);
        Assert.Equal("Level 2 | -2", level.name);
    }

    [Fact]
    public void ComingSoonIsNeverSoldAndThePriceDoublesForTheThirdSkyline()
    {
        Start("tutorial_done=1 coins=5000 skyline_1=1 skyline_2=1");
        // With two skylines already bought, the third costs 1000, double the second's 500.
        Assert.Equal(1000, Scene.shop.price);
        Run("shop", "wait 1", "next", "next", "next");
        Assert.Contains("selectedLabel: COMING SOON", Show());
        // COMING SOON is never sold, and no locked skyline is left, so BuyRandomItem keeps all
        // 5000 coins.
        Assert.Contains("not there", Run("buy"));
        Assert.False(Scene.shop.CheckIfRandomCanBeBought());
        Scene.shop.BuyRandomItem();
        Assert.Equal(5000, Manager.coins);
    }

    /// <summary>
    /// Values below 1000 stay whole. Thousands and millions keep one truncated decimal (123456789
    /// gives 123.4M), except in the hundred-thousands, where 123456 gives 123K. A billion is capped
    /// at 999M.
    /// </summary>
    [Theory]
    [InlineData(999, "999")]
    [InlineData(1234, "1.2K")]
    [InlineData(12345, "12.3K")]
    [InlineData(123456, "123K")]
    [InlineData(1234567, "1.2M")]
    [InlineData(12345678, "12.3M")]
    [InlineData(123456789, "123.4M")]
    [InlineData(1000000000, "999M")]
    public void CoinLabelsAreShortenedByRange(int value, string label)
    {
        Assert.Equal(label, StringUtils.GetFormattedIntToString(value));
    }

    [Fact]
    public void AnEmptyPoolGrowsAndReusesReturnedObjects()
    {
        Start("tutorial_done=1");
        ObjectPool pool = Scene.fireworks.labelPool;
        // Taking eleven labels empties the available list, and labels get zero-based names, so the
        // eleventh is ScoreLabel_10.
        List<GameObject> taken = Enumerable.Range(0, 11).Select(i => pool.GetObject()).ToList();
        Assert.Equal("ScoreLabel_10", taken[10].name);
        Assert.Empty(pool.availablePool);
        pool.ReturnToPool(taken[3]);
        // A returned object is handed out again before any new one is made.
        Assert.Same(taken[3], pool.GetObject());
    }
}
