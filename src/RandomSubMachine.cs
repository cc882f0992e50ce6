/*
 * Declares a StateMachineBehaviour subclass with no members of its own.
 */
using UnityEngine;

public class RandomSubMachine : StateMachineBehaviour
{
}
