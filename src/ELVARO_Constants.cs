/*
 * Holds the save format version as a compile-time integer constant.
 */
using UnityEngine;

public class ELVARO_Constants
{
    public const int SaveVersion = 5;
}
