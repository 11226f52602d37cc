/*
 * Subclasses MimicEnemy unchanged, so it keeps all of its behaviour.
 */
using UnityEngine;
using Chaos;
public class MimicEnemyLarge : MimicEnemy
{
    public MimicEnemyLarge() { }
}
