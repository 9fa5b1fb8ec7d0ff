/*
 * A dialog group that adds nothing to YcGroup and exists only as its own component type.
 */
using UnityEngine;

public class YcDialog : YcGroup
{

}
