// The host's part: what the mod loader and the game do for the module.
using Celeste;
using Celeste.Mod;
using Celeste.Mod.EvvaFen;
using Celeste.Mod.SkinModHelper.Module;
using System;

// Each vanilla id and its skin-prefixed copy map to their own names, so the printed SpriteSet
// shows which id was chosen.
foreach (string id in new string[] { "player", "player_no_backpack", "badeline", "player_badeline", "player_playback" })
{
    GFX.SpriteBank.SpriteData[id] = id;
    GFX.SpriteBank.SpriteData[EvvaFenModule.SKINNAME + "_" + id] = EvvaFenModule.SKINNAME + "_" + id;
}
// The arguments are the skin name, then OnlyDisplayOnSelf as true or false, then integer modes.
SkinModHelperModule.Settings.SelectedSkinMod = args[0];
new SkinModHelperModule().Load();
EvvaFenModule module = new EvvaFenModule();
module._Settings = (EverestModuleSettings)Activator.CreateInstance(module.SettingsType);
EvvaFenModule.Settings.OnlyDisplayOnSelf = bool.Parse(args[1]);
module.Load();
module.LoadContent(true);
foreach (string mode in args[2..])
{
    // A number outside the enum passes the cast unchanged.
    Console.WriteLine(mode + ": " + new PlayerSprite((PlayerSpriteMode)int.Parse(mode)).SpriteSet);
}
module.Unload();
