/*
 * Declares TouchController, a YcBehaviour subclass with no members of its own.
 */
using UnityEngine;
using Libs;

public class TouchController : YcBehaviour
{

}
