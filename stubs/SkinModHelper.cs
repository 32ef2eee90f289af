// Stand-in for the skin helper mod: swaps a sprite set for the selected skin's own.
using Monocle;
using MonoMod.RuntimeDetour;
using System.Reflection;

namespace Celeste.Mod.SkinModHelper
{
    public class SkinModHelperSettings : EverestModuleSettings
    {
        public string SelectedSkinMod { get; set; }
    }
}

namespace Celeste.Mod.SkinModHelper.Module
{
    public class SkinModHelperModule : EverestModule
    {
        private Hook createOnHook;

        public static SkinModHelperSettings Settings { get; } = new SkinModHelperSettings();

        public override void Load()
        {
            createOnHook = new Hook(typeof(SpriteBank).GetMethod("CreateOn"), GetType().GetMethod("SpriteBankCreateOnHook", BindingFlags.Instance | BindingFlags.NonPublic), this);
        }

        public override void Unload()
        {
            createOnHook.Dispose();
        }

        private Sprite SpriteBankCreateOnHook(On.Monocle.SpriteBank.orig_CreateOn orig, SpriteBank self, Sprite sprite, string id)
        {
            string skinId = Settings.SelectedSkinMod + "_" + id;
            return orig(self, sprite, self.SpriteData.ContainsKey(skinId) ? skinId : id);
        }
    }
}
