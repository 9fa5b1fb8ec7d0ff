using System;
using System.Runtime.InteropServices;
using Voxel.Math;

namespace Voxel.World
{
    /// <summary>The voxel world kept by the native plugin "mc": cells by world position, chunks and their events.</summary>
    public class World
    {
        public readonly BlockIndex Block = new BlockIndex();
        public readonly StateIndex State = new StateIndex();
        public readonly ChunkIndex Chunk = new ChunkIndex();
        public readonly ChunkManager ChunkManager = new ChunkManager();
        // Kept here, so that the plugin's pointer to it stays valid.
        readonly DllLoader.VoxelListener.ChunkDelegate _chunkListener;

        public World()
        {
            _chunkListener = ChunkManager.OnChunkEvent;
        }

        public global::Voxel.World.Chunk GetChunk(int x, int y, int z)
        {
            return At(x, y, z);
        }

        // The plugin does all its work on the calling thread: there are no worker threads to start.
        public void Init(int threads)
        {
        }

        public void Start()
        {
            Dll.Instance.SetListener(null, null, _chunkListener);
        }

        public void Update()
        {
            Dll.Instance.Tick();
        }

        public void LateUpdate()
        {
            Dll.Instance.LateUpdate();
        }

        public void FixedUpdate()
        {
            Dll.Instance.FixedUpdate();
        }

        public void Exit()
        {
            Dll.Instance.Exit();
        }

        static int Local(int v, int size)
        {
            return (v % size + size) % size;
        }

        static global::Voxel.World.Chunk At(int x, int y, int z)
        {
            return new global::Voxel.World.Chunk(Dll.Instance.GetChunk(x, y, z));
        }

        /// <summary>Block ids by world cell (0 where no chunk is loaded).</summary>
        public class BlockIndex
        {
            public int this[int x, int y, int z]
            {
                get { return At(x, y, z).GetBlock(Local(x, Config.ChunkX), y, Local(z, Config.ChunkZ)); }
                set { At(x, y, z).SetBlock(Local(x, Config.ChunkX), y, Local(z, Config.ChunkZ), (byte)value); }
            }

            public int this[Vector3i v]
            {
                get { return this[v.x, v.y, v.z]; }
                set { this[v.x, v.y, v.z] = value; }
            }
        }

        /// <summary>Cell states by world cell (Air where no chunk is loaded).</summary>
        public class StateIndex
        {
            public BlockState this[int x, int y, int z]
            {
                get { return At(x, y, z).GetState(Local(x, Config.ChunkX), y, Local(z, Config.ChunkZ)); }
                set { At(x, y, z).SetState(Local(x, Config.ChunkX), y, Local(z, Config.ChunkZ), value); }
            }

            public BlockState this[Vector3i v]
            {
                get { return this[v.x, v.y, v.z]; }
                set { this[v.x, v.y, v.z] = value; }
            }
        }

        /// <summary>The chunk holding a world cell or column.</summary>
        public class ChunkIndex
        {
            public global::Voxel.World.Chunk this[int x, int y, int z]
            {
                get { return At(x, y, z); }
            }

            public global::Voxel.World.Chunk this[Vector3i v]
            {
                get { return At(v.x, v.y, v.z); }
            }

            public global::Voxel.World.Chunk this[Vector2i v]
            {
                get { return At(v.x, 0, v.y); }
            }
        }
    }

    public class ChunkManager
    {
        public event EventHandler Handler;

        public Chunk this[int x, int y, int z]
        {
            get { return new Chunk(Dll.Instance.GetChunk(x, y, z)); }
        }

        /// <summary>Loads (or generates) the chunk holding column x, z; its events come before this returns.</summary>
        public void Add(int x, int z)
        {
            Dll.Instance.AddChunk(x, z);
        }

        public void Remove(int x, int z)
        {
            Dll.Instance.RemoveChunk(Dll.Instance.GetChunk(x, 0, z));
        }

        // The chunk events reach Handler once the world has started.
        public void Init()
        {
        }

        internal void OnChunkEvent(int e, IntPtr chunk)
        {
            if (Handler != null)
            {
                Handler(this, new ChunkEventArgs { Chunk = new Chunk(chunk), Type = (ChunkEvent)e });
            }
        }
    }

    public class ChunkEventArgs : EventArgs
    {
        public Chunk Chunk;
        public ChunkEvent Type;
    }

    /// <summary>A chunk of the native plugin; cells are chunk-local (cells outside it are looked up in the world).</summary>
    public struct Chunk
    {
        [DllImport("mc")]
        static extern int IsChunkReady(IntPtr chunk);
        [DllImport("mc")]
        static extern void GetChunkPosition(IntPtr chunk, ref Vector2i xz);
        [DllImport("mc")]
        static extern int GetBlockAt(IntPtr chunk, int x, int y, int z);
        [DllImport("mc")]
        static extern void SetBlockAt(IntPtr chunk, int x, int y, int z, int block);
        [DllImport("mc")]
        static extern int GetStateAt(IntPtr chunk, int x, int y, int z);
        [DllImport("mc")]
        static extern void SetStateAt(IntPtr chunk, int x, int y, int z, int state);

        readonly IntPtr _ptr;

        public Chunk(IntPtr ptr)
        {
            _ptr = ptr;
        }

        public bool None
        {
            get { return _ptr == IntPtr.Zero; }
        }

        public bool Ready
        {
            get { return IsChunkReady(_ptr) != 0; }
        }

        /// <summary>The chunk's first column (x, z).</summary>
        public Vector2i Position
        {
            get
            {
                var xz = Vector2i.Zero;
                GetChunkPosition(_ptr, ref xz);
                return xz;
            }
        }

        public byte GetBlock(int x, int y, int z)
        {
            return (byte)GetBlockAt(_ptr, x, y, z);
        }

        public void SetBlock(int x, int y, int z, byte block)
        {
            SetBlockAt(_ptr, x, y, z, block);
        }

        public BlockState GetState(int x, int y, int z)
        {
            return (BlockState)GetStateAt(_ptr, x, y, z);
        }

        public void SetState(int x, int y, int z, BlockState state)
        {
            SetStateAt(_ptr, x, y, z, (int)state);
        }
    }
}
