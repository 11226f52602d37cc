/*
 * Declares an empty MonoBehaviour component with no fields or behaviour.
 */
using UnityEngine;
using Chaos;

public class SkillJester : MonoBehaviour
{
}
