/*
 * Reroutes sprite creation so a player using the skin named by SKINNAME, with OnlyDisplayOnSelf
 * on, gets sprites under PREFIX-ed IDs while other player sprites keep SkinModHelper's handling. A
 * MonoMod detour wraps the first PlayerSprite constructor: for a negative mode it rebuilds the
 * sprite from PREFIX plus a graphics type. That CreateOn call reaches a second detour over
 * SkinModHelper's SpriteBankCreateOnHook, which strips PREFIX and calls the vanilla CreateOn
 * directly. The module's Load builds the controller, which installs both detours, and Unload
 * disposes them.
 */
using Celeste.Mod.SkinModHelper;
using Celeste.Mod.SkinModHelper.Module;
using Microsoft.Xna.Framework;
using MonoMod.RuntimeDetour;
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Celeste.Mod.EvvaFen
{
    /// <summary>
    /// Holds both detours from construction until UnLoad; Update only forwards to the base.
    /// </summary>
    public class EvvaFenController : GameComponent
    {
        private Hook spriteBankCreateOnHookHook;
        private Hook playerSpriteCtorHook;

        public EvvaFenController(Game game)
            : base(game)
        {
            spriteBankCreateOnHookHook = new Hook(
                typeof(SkinModHelperModule).GetMethod("SpriteBankCreateOnHook", BindingFlags.Instance | BindingFlags.NonPublic),
                this.GetType().GetMethod("onSpriteBankCreateOnHook", BindingFlags.Instance | BindingFlags.NonPublic),
                this
            );
            playerSpriteCtorHook = new Hook(
                typeof(PlayerSprite).GetConstructors()[0],
                this.GetType().GetMethod("onPlayerSpriteCtor", BindingFlags.Instance | BindingFlags.NonPublic),
                this
            );
        }

        public static void LoadContent(bool firstLoad)
        {
        }

        public void UnLoad()
        {
            // Disposing removes the detours, restoring SkinModHelper's hook and PlayerSprite's
            // constructor.
            spriteBankCreateOnHookHook.Dispose();
            playerSpriteCtorHook.Dispose();
        }

        private Monocle.Sprite onSpriteBankCreateOnHook(Func<EverestModule, On.Monocle.SpriteBank.orig_CreateOn, Monocle.SpriteBank, Monocle.Sprite, string, Monocle.Sprite> orig, SkinModHelperModule self, On.Monocle.SpriteBank.orig_CreateOn _orig, Monocle.SpriteBank _self, Monocle.Sprite sprite, string id)
        {
            // For id equal to PREFIX + "player" with both conditions met, "player" goes straight
            // to the vanilla CreateOn, skipping SkinModHelper's skin substitution.
            if (id.StartsWith(EvvaFenModule.PREFIX) && EvvaFenModule.Settings.OnlyDisplayOnSelf && SkinModHelperModule.Settings.SelectedSkinMod == EvvaFenModule.SKINNAME)
            {
                id = id.Substring(EvvaFenModule.PREFIX.Length);
                return _orig(_self, sprite, id);
            }
            // Any other id, or the conditions not met, keeps SkinModHelper's own behavior.
            return orig(self, _orig, _self, sprite, id);
        }

        private void onPlayerSpriteCtor(Action<PlayerSprite, PlayerSpriteMode> orig, PlayerSprite self, PlayerSpriteMode mode)
        {
            // The original constructor runs first, so the rebuild below overwrites a fully built
            // sprite.
            orig(self, mode);
            if (mode < 0 && EvvaFenModule.Settings.OnlyDisplayOnSelf && SkinModHelperModule.Settings.SelectedSkinMod == EvvaFenModule.SKINNAME)
            {
                // Clears the sign bit, so the mode matches its listed value.
                mode &= (PlayerSpriteMode)int.MaxValue;
                // A mode matching none of the five cases leaves this empty, so the requested ID is
                // PREFIX alone.
                string gfxType = "";
                if (mode == PlayerSpriteMode.Madeline)
                {
                    gfxType = "player";
                }
                else if (mode == PlayerSpriteMode.MadelineNoBackpack)
                {
                    gfxType = "player_no_backpack";
                }
                else if (mode == PlayerSpriteMode.Badeline)
                {
                    gfxType = "badeline";
                }
                else if (mode == PlayerSpriteMode.MadelineAsBadeline)
                {
                    gfxType = "player_badeline";
                }
                else if (mode == PlayerSpriteMode.Playback)
                {
                    gfxType = "player_playback";
                }
                Logger.Log(LogLevel.Error, "PlayerSpriteCtorNew", EvvaFenModule.PREFIX + gfxType);
                // Goes through SkinModHelper's hook and so into onSpriteBankCreateOnHook, which
                // strips PREFIX again.
                GFX.SpriteBank.CreateOn(self, EvvaFenModule.PREFIX + gfxType);
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
    }

    public class EvvaFenModule : EverestModule
    {
        public static readonly string NAME = "EvvaFen";
        public static readonly string SKINNAME = "PriroNo_Chronia";
        public static readonly string PREFIX = "galvenex_privateskinmod_";
        /// <summary>
        /// Static, so Unload reaches the controller created in Load.
        /// </summary>
        private static EvvaFenController controller;

        public static EvvaFenModule Instance { get; private set; }

        public override Type SettingsType => typeof(EvvaFenModuleSettings);
        /// <summary>
        /// Valid only after the constructor has set Instance.
        /// </summary>
        public static EvvaFenModuleSettings Settings => (EvvaFenModuleSettings)Instance._Settings;

        public override Type SessionType => typeof(EvvaFenModuleSession);
        public static EvvaFenModuleSession Session => (EvvaFenModuleSession)Instance._Session;

        public EvvaFenModule()
        {
            Instance = this;
        }

        public override void Load()
        {
            Logger.SetLogLevel(NAME, LogLevel.Info);
            controller = new EvvaFenController(Celeste.Instance);
        }

        public override void LoadContent(bool firstLoad)
        {
            EvvaFenController.LoadContent(firstLoad);
            base.LoadContent(firstLoad);
        }

        public override void Unload()
        {
            // Relies on Load having created the controller.
            controller.UnLoad();
        }
    }

    public class EvvaFenModuleSession : EverestModuleSession
    {
    }

    public class EvvaFenModuleSettings : EverestModuleSettings
    {
        /// <summary>
        /// Gates both detours; when false, neither changes anything.
        /// </summary>
        public bool OnlyDisplayOnSelf { get; set; }
    }
}
