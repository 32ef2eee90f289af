// Plain stand-in for the game and its engine: only the members the module calls.
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Monocle
{
    public class Sprite
    {
        public string SpriteSet;
    }

    public class SpriteBank
    {
        public Dictionary<string, string> SpriteData { get; } = new Dictionary<string, string>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Sprite CreateOn(Sprite sprite, string id)
        {
            // This only records the id's entry on the sprite, while Monocle's CreateOn has the
            // id's SpriteData set up the sprite's animations.
            sprite.SpriteSet = SpriteData[id];
            return sprite;
        }
    }
}

namespace On.Monocle
{
    public static class SpriteBank
    {
        public delegate global::Monocle.Sprite orig_CreateOn(global::Monocle.SpriteBank self, global::Monocle.Sprite sprite, string id);
    }
}

namespace Celeste
{
    public class Celeste : Game
    {
        public static Celeste Instance;
    }

    public static class GFX
    {
        public static readonly Monocle.SpriteBank SpriteBank = new Monocle.SpriteBank();
    }

    public enum PlayerSpriteMode
    {
        Madeline,
        MadelineNoBackpack,
        Badeline,
        MadelineAsBadeline,
        Playback
    }

    public class PlayerSprite : Monocle.Sprite
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PlayerSprite(PlayerSpriteMode mode)
        {
            string id = mode switch
            {
                PlayerSpriteMode.MadelineNoBackpack => "player_no_backpack",
                PlayerSpriteMode.Badeline => "badeline",
                PlayerSpriteMode.MadelineAsBadeline => "player_badeline",
                PlayerSpriteMode.Playback => "player_playback",
                _ => "player"
            };
            GFX.SpriteBank.CreateOn(this, id);
        }
    }
}
