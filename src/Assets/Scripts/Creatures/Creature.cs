using UnityEngine;
using Voxel.World;

// Base of animals and villagers: an actor that falls, moves at its rigidbody's velocity and stops at solid cells.
public class Creature : Actor
{
    public const float Gravity = 9.81f;
    const float Skin = 0.001f;

    public bool Ground;

    protected override void Awake()
    {
        base.Awake();
        if (Info == null)
        {
            Info = new ActorInfo();
        }
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        var body = rigidbody;
        var v = body.velocity;
        if (body.useGravity)
        {
            v.y -= Gravity * Time.deltaTime;
        }
        body.velocity = Move(_world, transform, collider.bounds, v, out Ground);
    }

    // Moves the body's box by velocity for one frame, axis by axis in steps under half a cell, stopping at the
    // faces of solid cells; returns the velocity left (zero on a blocked axis). ground: stopped while falling.
    public static Vector3 Move(UnityWorld world, Transform body, Bounds box, Vector3 velocity, out bool ground)
    {
        ground = false;
        float[] min = { box.min.x, box.min.y, box.min.z }, max = { box.max.x, box.max.y, box.max.z };
        float[] v = { velocity.x, velocity.y, velocity.z }, moved = new float[3];
        var dt = Time.deltaTime;
        int steps = 1 + (int)(Mathf.Max(Mathf.Abs(v[0]), Mathf.Max(Mathf.Abs(v[1]), Mathf.Abs(v[2]))) * dt * 2);
        for (int s = 0; s < steps; s++)
        {
            for (int a = 0; a < 3; a++)
            {
                var d = v[a] * dt / steps;
                if (d == 0)
                {
                    continue;
                }
                // the layer of cells the box enters
                int layer = d > 0 ? Mathf.FloorToInt(max[a] + d - Skin) : Mathf.FloorToInt(min[a] + d + Skin);
                bool enters = d > 0 ? layer > Mathf.FloorToInt(max[a] - Skin) : layer < Mathf.FloorToInt(min[a] + Skin);
                if (enters && Solid(world, min, max, a, layer))
                {
                    d = d > 0 ? layer - max[a] : layer + 1 - min[a];
                    ground |= a == 1 && v[1] < 0;
                    v[a] = 0;
                }
                min[a] += d;
                max[a] += d;
                moved[a] += d;
            }
        }
        body.position += new Vector3(moved[0], moved[1], moved[2]);
        return new Vector3(v[0], v[1], v[2]);
    }

    static bool Solid(UnityWorld world, float[] min, float[] max, int axis, int layer)
    {
        int[] lo = new int[3], hi = new int[3];
        for (int a = 0; a < 3; a++)
        {
            lo[a] = a == axis ? layer : Mathf.FloorToInt(min[a] + Skin);
            hi[a] = a == axis ? layer : Mathf.FloorToInt(max[a] - Skin);
        }
        for (int x = lo[0]; x <= hi[0]; x++)
        {
            for (int y = Mathf.Max(lo[1], 0); y <= hi[1] && y < Voxel.Config.ChunkY; y++)
            {
                for (int z = lo[2]; z <= hi[2]; z++)
                {
                    if ((world.State[x, y, z] & BlockState.Solid) != 0)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }
}
