/*
 * Checks which sprite set is chosen once the EvvaFen module loads on top of the skin helper's
 * CreateOn hook. The static constructor fills the shared GFX.SpriteBank and loads the skin helper
 * once; each test then picks a skin and a setting through Load, asserts a SpriteSet, and unloads
 * the module.
 */
using Celeste;
using Celeste.Mod.EvvaFen;
using Celeste.Mod.SkinModHelper.Module;
using Monocle;
using Xunit;

// The hooks patch the whole process: one class, so the tests run one after another.
public class EvvaFenModuleTests
{
    /// <summary>
    /// This is MadelineNoBackpack's value 1 with the sign bit set, giving -2147483647; it names no
    /// mode, so the stub PlayerSprite alone would map it to "player".
    /// </summary>
    private const PlayerSpriteMode NegativeNoBackpack = (PlayerSpriteMode)(int.MinValue | 1);

    static EvvaFenModuleTests()
    {
        foreach (string id in new string[] { "player", "player_no_backpack", "badeline", "PriroNo_Chronia_player", "PriroNo_Chronia_badeline", "Other_player" })
        {
            GFX.SpriteBank.SpriteData[id] = id;
        }
        // The skin helper is never unloaded, so its hook stays in place for every test.
        new SkinModHelperModule().Load();
    }

    private static EvvaFenModule Load(string skin, bool onlyDisplayOnSelf)
    {
        SkinModHelperModule.Settings.SelectedSkinMod = skin;
        EvvaFenModule module = new EvvaFenModule();
        module._Settings = new EvvaFenModuleSettings { OnlyDisplayOnSelf = onlyDisplayOnSelf };
        module.Load();
        return module;
    }

    [Theory]
    [InlineData("PriroNo_Chronia", true, PlayerSpriteMode.Madeline, "PriroNo_Chronia_player")]
    [InlineData("PriroNo_Chronia", true, NegativeNoBackpack, "player_no_backpack")]
    [InlineData("PriroNo_Chronia", false, NegativeNoBackpack, "PriroNo_Chronia_player")]
    [InlineData("Other", true, NegativeNoBackpack, "Other_player")]
    public void PlayerSpriteHook(string skin, bool onlyDisplayOnSelf, PlayerSpriteMode mode, string expected)
    {
        EvvaFenModule module = Load(skin, onlyDisplayOnSelf);
        try
        {
            Assert.Equal(expected, new PlayerSprite(mode).SpriteSet);
        }
        finally
        {
            // Unloading sits in finally so a failing assertion still removes the module's hooks
            // before the next test runs.
            module.Unload();
        }
    }

    [Fact]
    public void SpriteBankHook()
    {
        EvvaFenModule module = Load("PriroNo_Chronia", true);
        try
        {
            Assert.Equal("badeline", GFX.SpriteBank.CreateOn(new Sprite(), EvvaFenModule.PREFIX + "badeline").SpriteSet);
            Assert.Equal("PriroNo_Chronia_badeline", GFX.SpriteBank.CreateOn(new Sprite(), "badeline").SpriteSet);
        }
        finally
        {
            module.Unload();
        }
    }

    [Fact]
    public void UnloadRemovesBothHooks()
    {
        Load("PriroNo_Chronia", true).Unload();
        Assert.Equal("PriroNo_Chronia_player", new PlayerSprite(NegativeNoBackpack).SpriteSet);
        // No registered id carries the prefix, so without a hook to rewrite it the dictionary
        // lookup is expected to throw.
        Assert.ThrowsAny<System.Exception>(() => GFX.SpriteBank.CreateOn(new Sprite(), EvvaFenModule.PREFIX + "badeline"));
    }
}
