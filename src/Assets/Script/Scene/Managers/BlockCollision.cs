using Libs;
using Libs.Unity.Attributes;
using UnityEngine;

namespace Voxel.World.Manager
{
    /// <summary>Gives its object collision boxes on the solid cells around its collider (see SPhysicManager).</summary>
    public class BlockCollision : YcBehaviour
    {
        [MonoBean]
        SPhysicManager _manager;
        public Collider Collider;

        void Start()
        {
            Collider = GetComponent<Collider>();
            _manager.AddActor(this);
        }
    }
}
