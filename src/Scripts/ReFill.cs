/*
 * Component exposing a public Show method that takes a block number.
 */
using UnityEngine;

public class ReFill : MonoBehaviour
{
    public void Show(int block)
    {
  
    }
}
