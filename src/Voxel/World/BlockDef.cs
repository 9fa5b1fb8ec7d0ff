/*
 * Builds the static block tables used for rendering and block data. Init resets the tables to 256
 * slots, converts atlas regions into normalized sprite rectangles, then reads the block CSV row by
 * row through LoadBlocks, which fills the prefab and info for that row's id. InitPrefabs must run
 * after that, to pass the prefabs to Dll.Instance and hand the shui.png sprite rectangle to
 * SetWaterUV. Because the tables are static, each Init call replaces them for all instances.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Assets.Sources;
using UnityEngine;
using Debuger = MyDebuger.Debuger;

namespace Voxel.World
{
    /// <summary>
    /// A default instance is named Air and has StateNull.
    /// </summary>
    public class BlockInfo
    {
        public string Name = "Air";
        public const int CAODI = 1;
        public const int TUDI = 3;
        public const int JIYAN = 17;

        public const byte SHADI = 12;
        public BlockState State = BlockState.StateNull;
        public byte BlockType;
        public string WalkSound;
        public string PutSound;
    }
}

namespace Voxel.World.Block
{
    [Serializable]
    public class BlockDef
    {

        /// <summary>
        /// Indexed by block id 0 to 255 once Init has run. Ids with no loaded CSV row keep a
        /// default entry.
        /// </summary>
        public static List<BlockInfo> List;

        /// <summary>
        /// Runs parallel to List. Each slot not filled by a CSV row shares one default prefab
        /// instance.
        /// </summary>
        public static List<global::BlockPrefab> Prefabs;

        public AtlasInfo BlockAtlasConfig;
        public static IDictionary<string, Vector4> Sprites = new Dictionary<string, Vector4>();
        /// <summary>
        /// Looked up by block id in LoadBlocks. Init replaces it with an empty dictionary.
        /// </summary>
        public static IDictionary<int, global::BlockPrefab.Draw> CustomDrawFunc = new Dictionary<int, global::BlockPrefab.Draw>();
        public Atlas BlockAtlas;

        [DllImport("mc")]
        static extern void SetWaterUV(float x, float y, float width, float height);

        /// <summary>
        /// Reads at least 12 columns: id, name, type, default sprite, six per-face sprites, walk
        /// sound and put sound. An empty face column falls back to the default sprite. An unknown
        /// sprite name throws inside the try, so the row is logged and its id keeps its defaults. A
        /// bad id or a short row throws before the try and is not caught here.
        /// </summary>
        private static void LoadBlocks(string[] title, string[] strings)
        {
            var id = Int32.Parse(strings[0]);
            var name = strings[1];
            var type = strings[2];

            var defaultSprite = strings[3];

            var xSpriteNX = strings[4];
            var xSpritePX = strings[5];
            var ySpriteNY = strings[6];
            var ySpritePY = strings[7];
            var zSpriteNZ = strings[8];
            var zSpritePZ = strings[9];

            var walkSound = strings[10];
            var putSound = strings[11];

            try
            {
                var dSprite = Sprites[defaultSprite];
                var sNX = string.IsNullOrEmpty(xSpriteNX) ? dSprite : Sprites[xSpriteNX];
                var sPX = string.IsNullOrEmpty(xSpritePX) ? dSprite : Sprites[xSpritePX];

                var sNY = string.IsNullOrEmpty(ySpriteNY) ? dSprite : Sprites[ySpriteNY];
                var sPY = string.IsNullOrEmpty(ySpritePY) ? dSprite : Sprites[ySpritePY];

                var sNZ = string.IsNullOrEmpty(zSpriteNZ) ? dSprite : Sprites[zSpriteNZ];
                var sPZ = string.IsNullOrEmpty(zSpritePZ) ? dSprite : Sprites[zSpritePZ];

                global::BlockPrefab.Draw draw = null;

                CustomDrawFunc.TryGetValue(id, out draw);
                if (draw != null)
                {
                    Debuger.Log("!!!!!DDD");
                }

                // uv keeps only each sprite's x,y corner, in face order -Z, -X, -Y, +Z, +X, +Y. Id
                // 19 is the only one given State 0.
                global::BlockPrefab prefab = new global::BlockPrefab
                {
                    draw = draw,
                    uv = new float[] { sNZ.x, sNZ.y, sNX.x, sNX.y, sNY.x, sNY.y, sPZ.x, sPZ.y, sPX.x, sPX.y, sPY.x, sPY.y },
                    State = id == 19 ? 0 : 1
                };
                Prefabs[id] = prefab;
                // Each loaded row gets StateMust, and the type column is not stored.
                List[id] = new BlockInfo {Name = name, BlockType = (byte) id, State = BlockState.StateMust, WalkSound = walkSound, PutSound = putSound};
            }
            catch (Exception e)
            {
                Debuger.Log(id + ":" + e);
            }
        }

        public void Init(TextAsset blocks)
        {

            Sprites = new Dictionary<string, Vector4>();
            CustomDrawFunc = new Dictionary<int, global::BlockPrefab.Draw>();
            List = new List<BlockInfo>();
            Prefabs = new List<global::BlockPrefab>();

            var prefab = new global::BlockPrefab();
            // Pre-fills 256 slots so LoadBlocks can assign directly by byte id.
            for (var i = 0; i < 256; i++)
            {
                List.Add(new BlockInfo());
                Prefabs.Add(prefab);
            }

            BlockAtlas = new Atlas(BlockAtlasConfig.Atlas.text);
            float width = BlockAtlasConfig.Texture.width;
            float height = BlockAtlasConfig.Texture.height;
            for (var i = 0; i < BlockAtlas.Images.Count; i++)
            {
                var imageRegion = BlockAtlas.Images[i];

                var left = imageRegion.X / width;
                var top = imageRegion.Y / height;

                // Turns pixel regions measured from the top into UV rectangles (x, y, width,
                // height) measured from the bottom. For example, a 32x32 region at (64,0) on a
                // 256x256 texture gives (0.25, 0.875, 0.125, 0.125).
                Sprites[imageRegion.Name] = new Vector4(left, 1 - top - imageRegion.SizeY / height, imageRegion.SizeX / width, imageRegion.SizeY / height);
            }
            
            UnityUtils.ReadCsv(blocks, LoadBlocks);
            // Id 19 gets StateMust even if its CSV row failed. Id 0 is reset to a default entry,
            // whatever the CSV held.
            List[19].State = BlockState.StateMust;
            List[0] = new BlockInfo();


        }

        /// <summary>
        /// Passes every slot, including unfilled defaults, to Dll.Instance in id order. Init must
        /// run first, and this throws KeyNotFoundException if the atlas has no shui.png region.
        /// </summary>
        public static void InitPrefabs()
        {
            for (var i = 0; i < Prefabs.Count; i++)
            {
                var blockPref = Prefabs[i];
                Dll.Instance.AddPrefab(i, blockPref.uv, blockPref.State,blockPref.modelCount,blockPref.models);
            }
            var v4 = Sprites["shui.png"];
            SetWaterUV(v4.x, v4.y, v4.z, v4.w);
        }

       
        [Serializable]
        public class AtlasInfo
        {
            public Texture2D Texture;
            public TextAsset Atlas;
        }
    }
}
