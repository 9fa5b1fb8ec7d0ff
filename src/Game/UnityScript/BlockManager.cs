/*
 * Empty manager component with no members, available under the Single/Manager menu.
 */
using Libs;
using UnityEngine;

[AddComponentMenu("Single/Manager/BlockMananger")]
public class BlockManager:YcBehaviour
{}
