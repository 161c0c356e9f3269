/*
 * An empty component with no fields or behaviour of its own, so it can only be attached and looked
 * up as a type.
 */
using UnityEngine;

public class BodyWithSubstace : MonoBehaviour {
}
