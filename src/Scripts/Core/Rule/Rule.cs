/*
 * Abstract base for rule components that gives subclasses a MonoBean-marked UnityWorld field.
 */
using UnityEngine;
using Libs.Unity.Attributes;

public abstract class Rule : Libs.YcBehaviour
{

    [MonoBean]
    protected UnityWorld World;

    protected Rule()
    {

    }
    public void Broadcast() 
    {
        
    }
}
