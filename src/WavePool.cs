/*
 * Pools WaveController components; adds nothing to the generic ComponentPool base.
 */
using UnityEngine;

public class WavePool : ComponentPool<WaveController>{
}
