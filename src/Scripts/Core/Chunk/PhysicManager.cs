/*
 * Exposes the voxel physics manager as an addable Unity component.
 */
using System;
using UnityEngine;

[AddComponentMenu ("Single/Manager/PhysicManager")]
public class PhysicManager : Voxel.World.Manager.SPhysicManager {}
